/*
 * Brackets a bases update in a transaction whose in-progress flag lives in a configuration subset,
 * not in a field. BeginTransaction backs up the bases and then sets the flag. CommitTransaction
 * clears the flag and marks the update status consistent. RollbackUncompletedTransaction acts only
 * while the flag is set: it restores the bases if they changed, records the failure in the status
 * subset, and then runs rollback actions.
 */
using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class UpdaterTransactionManager<TUpdaterTransactionSubset, TUpdateStatusSubset> : IUpdaterTransactionManager
        where TUpdaterTransactionSubset : IUpdaterTransactionSubset
        where TUpdateStatusSubset : IUpdateStatus
    {
        private readonly IComponentLogger<UpdaterTransactionManagerEvents> _logger;
        private readonly IBasesBackuper _basesBackuper;
        private readonly IRollbackActionsPerformer _rollbackActionsPerformer;
        private readonly IConfigurationManager _configurationManager;

        public UpdaterTransactionManager(IBasesBackuper basesBackuper, IRollbackActionsPerformer rollbackActionsPerformer, IConfigurationManager configurationManager, IComponentLogger<UpdaterTransactionManagerEvents> logger)
        {
            _basesBackuper = basesBackuper;
            _rollbackActionsPerformer = rollbackActionsPerformer;
            _configurationManager = configurationManager;
            _logger = logger;
        }
    
        public void BeginTransaction()
        {
            // The guard rejects a second begin made without a commit or rollback; its message
            // names the subset type.
            Guard.CheckFalse(UpdateTransactionIsInProgress, "Update transaction is already started: " + typeof (TUpdaterTransactionSubset));
            try
            {
                _basesBackuper.BackupBases();
            }
            catch (IOException)
            {
                // A backup I/O failure is recorded in the status subset as a storage permission
                // problem and then rethrown. The flag stays unset, so a later rollback call does
                // nothing.
                SaveUpdaterFailureToSubset(UpdateResultCode.LightBasesUpdateStoragePermissionProblem);
                throw;
            }
            // The flag is set only after the backup has succeeded, so a rollback never restores
            // from a backup that was not taken.
            UpdateTransactionIsInProgress = true;

            _logger.Write(UpdaterTransactionManagerEvents.TransactionStarted);
        }

        public void CommitTransaction()
        {
            Guard.CheckTrue(UpdateTransactionIsInProgress, "Update transaction was not started: " + typeof (TUpdaterTransactionSubset));
            UpdateTransactionIsInProgress = false;

            // Only a commit marks the status consistent; a rollback records a failure instead.
            SaveUpdaterBasesConsistencyToSubset();

            _logger.Write(UpdaterTransactionManagerEvents.TransactionCommited);
        }

        public void RollbackUncompletedTransaction(UpdateResultCode resultCode)
        {
            // Can be called after any outcome: when no transaction is in progress, for example
            // after a commit, nothing is restored or recorded.
            if (!UpdateTransactionIsInProgress)
                return;

            PerformRollback(resultCode);
        }

        private void PerformRollback(UpdateResultCode resultCode)
        {
            // Captured once and reused at the end to decide whether the rollback actions run.
            var areBasesModified = _basesBackuper.AreBasesModified();
            if (areBasesModified)
                _basesBackuper.RestoreBasesFromBackup();

            // Cleared only after a restore has succeeded. If the restore throws, the flag remains
            // and a later call retries. If the rollback actions throw, the transaction is already
            // closed and the failure is already saved.
            UpdateTransactionIsInProgress = false;
            _logger.Write(UpdaterTransactionManagerEvents.TransactionRollbacked);

            SaveUpdaterFailureToSubset(resultCode);

            if (areBasesModified)
                _rollbackActionsPerformer.DoActionsOnRollback();
        }

        private void SaveUpdaterBasesConsistencyToSubset()
        {
            var updaterStatusSubset = _configurationManager.Load<TUpdateStatusSubset>();
            updaterStatusSubset.IsConsistent = true;
            _configurationManager.Save(updaterStatusSubset);
        }

        private void SaveUpdaterFailureToSubset(UpdateResultCode resultCode)
        {
            var updaterStatusSubset = _configurationManager.Load<TUpdateStatusSubset>();
            updaterStatusSubset.ResultCode = resultCode;
            updaterStatusSubset.Status = LastUpdateState.Failure;
            updaterStatusSubset.DateOfLastUpdate = DateTime.Now;
            _configurationManager.Save(updaterStatusSubset);
        }

        /// <summary>
        /// Each get loads the subset anew, and each set loads it, changes it and saves it, so no
        /// value is cached in this instance.
        /// </summary>
        private bool UpdateTransactionIsInProgress
        {
            get { return _configurationManager.Load<TUpdaterTransactionSubset>().UpdateTransactionIsInProgress; }
            set
            {
                var transactionSubset = _configurationManager.Load<TUpdaterTransactionSubset>();
                transactionSubset.UpdateTransactionIsInProgress = value;
                _configurationManager.Save(transactionSubset);
            }
        }
    }
}
