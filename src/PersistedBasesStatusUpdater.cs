/*
 * Records the result of a bases update in a configuration subset. A full update sets, in one
 * Modify call, the issue date, the blacklist file names, the current local time as the last update
 * time, the result code with its report and derived status, and then runs a subclass hook. The
 * license-violation path changes only the result fields. Subclasses can change how the subset is
 * written by overriding UpdateSubset.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Logging;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Updater.Tasks.Interfaces;

namespace Enterprise.Updater.Tasks
{
	public class PersistedBasesStatusUpdater<TBasesStatusSubset> : IPersistedBasesStatusUpdater
		where TBasesStatusSubset : IUpdateStatus
	{
		public PersistedBasesStatusUpdater(
			IComponentLogger componentLogger,
			ICurrentTimeProvider currentTimeProvider,
			IConfigurationManager configurationManager
			)
		{
			_componentLogger = componentLogger;
			_currentTimeProvider = currentTimeProvider;
			_configurationManager = configurationManager;
		}

		public void UpdateBasesStats(BasesStats basesStats)
		{
			// All fields are changed inside a single modification delegate, so they are written
			// together.
			UpdateSubset(statusSubset =>
					{
						UpdateBasesIssueDate(statusSubset, basesStats.IssueDate);
						UpdateBlackListFileNames(statusSubset, basesStats.BlackListFileNames);
						UpdateLastUpdateTime(statusSubset);
						UpdateLastUpdateResult(statusSubset, basesStats.LastOperationResult, basesStats.UpdateReport);
						UpdateSpecificBasesStats(statusSubset);
					});
		}

		public void SetUpdateFailedDueToLicenseViolationStatus()
		{
			// The report is set to empty. The status becomes Failure, because this code falls to
			// the default branch of the mapping.
			UpdateSubset(statusSubset => UpdateLastUpdateResult(statusSubset, UpdateResultCode.ErrorWhenUpdateBasesFailedDueToLicenseRestriction, string.Empty));
		}

		protected virtual void UpdateSpecificBasesStats(TBasesStatusSubset basesStatus)
		{
		}

		protected virtual void UpdateSubset(Action<TBasesStatusSubset> doUpdate)
		{
			_configurationManager.Modify(doUpdate);
		}

		private static void UpdateBasesIssueDate(TBasesStatusSubset basesStatus, DateTime? issueDate)
		{
			basesStatus.IssueDate = issueDate;
		}

		private static void UpdateBlackListFileNames(TBasesStatusSubset basesStatus, IEnumerable<string> blackListFileNames)
		{
			// The stored list is replaced, not extended, so names absent from the new stats are
			// dropped.
			basesStatus.BlackListFileNames.ReplaceContentWithRange(blackListFileNames);
		}

		private void UpdateLastUpdateTime(TBasesStatusSubset basesStatus)
		{
			basesStatus.DateOfLastUpdate = _currentTimeProvider.GetCurrentLocalTime();
		}

		private void UpdateLastUpdateResult(TBasesStatusSubset basesStatus, 
			UpdateResultCode resultCode, string updateReport)
		{
			_componentLogger.Write(EventSeverity.Information, string.Format("Update operation result code:  {0}", resultCode));
			basesStatus.ResultCode = resultCode;
			basesStatus.UpdateReport = updateReport;
			// The status is always derived from the result code, so the two fields cannot
			// disagree.
			basesStatus.Status = ResultCode2Status(resultCode);
		}

		private static LastUpdateState ResultCode2Status(UpdateResultCode resultCode)
		{
			// Three codes count as successful: Success, UpToDate and UpdateKavForLinux.
			// ErrorLicenseLimitReached has its own state; any other code, including ones added
			// later, maps to Failure.
			switch (resultCode)
			{
				case UpdateResultCode.Success:
				case UpdateResultCode.UpToDate:
				case UpdateResultCode.UpdateKavForLinux:
					return LastUpdateState.Successful;
				case UpdateResultCode.ErrorLicenseLimitReached:
					return LastUpdateState.LicenseLimitReached;
				default:
					return LastUpdateState.Failure;
			}
		}

		private readonly IComponentLogger _componentLogger;
		private readonly ICurrentTimeProvider _currentTimeProvider;
		private readonly IConfigurationManager _configurationManager;
	}
}
