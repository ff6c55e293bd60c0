/*
 * Writes the current bases state into the persisted update-status subset. Under a read lock on the
 * bases, it checks their consistency and reads the issue date and blacklist file names. It then
 * builds an action that applies these values. That action runs after the lock is released. The
 * action loads the subset, edits a clone, and saves only when the clone differs from the loaded
 * copy. Subclasses can add fields for consistent bases through OnBasesAreConsistent.
 */
using System;
using System.Collections.Generic;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets;

namespace Enterprise.Updater.Tasks
{
	public class BasesStatusUpdater<TUpdateStatus> : IUpdateStatusSubsetRefresher where TUpdateStatus : class, Configuration.Subsets.Updates.IUpdateStatus
	{
		public BasesStatusUpdater(IConfigurationManager configurationManager, IComponentLogger logger, IBasesStatus basesStatus, IReadWriteGuard basesGuard, IObjectCreator subsetCloner)
		{
			_configurationManager = configurationManager;
			Logger = logger;
			_basesStatus = basesStatus;
			_basesGuard = basesGuard;
			_subsetCloner = subsetCloner;
		}
		
		public void UpdateBasesStatus()
		{
			// The lock only covers the reads from the bases. The returned action does the
			// configuration load and save after the read access has ended.
			var basesStatusUpdateAction = _basesGuard.ExecuteWithReadAccess(() =>
			{
				if (_basesStatus.AreBasesConsistent())
				{
					var basesUpdateDate = GetUpdateDate();
					var blackListFileNames = GetBlackListFileNames();
					
					return new Action(() => SetUpdateStatusForConsistentBases(basesUpdateDate, blackListFileNames));
				}
				
				// For inconsistent bases only the flag is changed. The stored issue date and
				// blacklist keep their previous values.
				return new Action(SetUpdateStatusForInconsistentBases);
			});

			basesStatusUpdateAction();
		}

		protected IComponentLogger Logger { get; private set; }

		private void SetUpdateStatusForConsistentBases(DateTime? basesIssueDate, IEnumerable<string> blackListFileNames)
		{
			SetUpdateStatus(subset =>
			{
				subset.IsConsistent = true;
				subset.IssueDate = basesIssueDate;
				
				subset.BlackListFileNames.ReplaceContentWithRange(blackListFileNames);
				
				// The hook runs on the clone before the comparison, so changes made by a subclass
				// count toward deciding whether to save.
				OnBasesAreConsistent(subset);
			});
		}
		
		private void SetUpdateStatusForInconsistentBases()
		{
			SetUpdateStatus(subset => subset.IsConsistent = false);
		}
		
		private void SetUpdateStatus(Action<TUpdateStatus> updateStatus)
		{
			var oldUpdateStatus = LoadUpdateStatus();
			// Editing a clone keeps the loaded original unchanged, so the two can be compared
			// afterwards.
			var updatedUpdateStatus = _subsetCloner.CloneObject(oldUpdateStatus);

			updateStatus(updatedUpdateStatus);
			
			SaveStatusIfChanged(oldUpdateStatus, updatedUpdateStatus);
		}
		
		private void SaveStatusIfChanged(TUpdateStatus baseValue, TUpdateStatus subset)
		{
			// An unchanged subset is not saved, so repeated calls with the same bases state write
			// nothing.
			if (baseValue.AreSubsetsEqual(subset))
				return;

			_configurationManager.Save(subset);
		}
		
		private TUpdateStatus LoadUpdateStatus()
		{
			return _configurationManager.Load<TUpdateStatus>();
		}

		protected virtual void OnBasesAreConsistent(TUpdateStatus subset)
		{
		}

		private DateTime? GetUpdateDate()
		{
			return _basesStatus.GetIssueDateOrNull(Logger);
		}

		private IEnumerable<string> GetBlackListFileNames()
		{
			return _basesStatus.GetBlackListFileNamesOrEmpty(Logger);
		}

		private readonly IConfigurationManager _configurationManager;
		private readonly IBasesStatus _basesStatus;
		private readonly IReadWriteGuard _basesGuard;
		private readonly IObjectCreator _subsetCloner;
	}
}
