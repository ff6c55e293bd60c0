// Stand-in for the maker's framework: the updater service facade.
using System;
using System.Collections.Generic;
using System.Linq;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
	public enum OperationStatus
	{
		Success,
		UpToDate,
		Failed,
		Canceled,
		Restarted
	}

	public interface IUpdaterService
	{
		UpdateResult Update(Action<int> progress);
		void CancelUpdate();
		void SendStatistics(bool isUpdateSucceeded);
		void UnpackUpdate();
	}

	public sealed class UpdateResult
	{
		public UpdateResult(UpdateResultCode updateResultCode, IEnumerable<string> updaterRequestedActions, string updateReport)
		{
			UpdateResultCode = updateResultCode;
			UpdaterRequestedActions = updaterRequestedActions.ToArray();
			UpdateReport = updateReport;
		}

		public static UpdateResult Create(UpdateResultCode updateResultCode)
		{
			return new UpdateResult(updateResultCode, new string[0], string.Empty);
		}

		public UpdateResultCode UpdateResultCode { get; }

		public IEnumerable<string> UpdaterRequestedActions { get; }

		public string UpdateReport { get; }

		public override string ToString()
		{
			return string.Format("{0} (requested actions: {1}; report: {2})", UpdateResultCode, string.Join(", ", UpdaterRequestedActions), UpdateReport);
		}
	}
}
