/*
 * Runs one bases update as a transaction. Update raises the started event and opens a transaction,
 * then downloads and applies the bases, commits, and saves bases statistics for whatever result
 * comes out. An exception on the update path goes to a handler. The handler sends failure
 * statistics, pauses, rolls back under the bases guard and turns the exception into a result code,
 * so Update returns a code instead of throwing unless the rollback itself fails. Each update
 * creates its own reload manager: the download step queues controllers in it, and PerformUpdate
 * reloads them and then runs the smoke test.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Enterprise.Common;
    using Enterprise.Common.Licensing;
    using Enterprise.Common.Localizing;
    using Enterprise.Common.Logging;
    using Enterprise.Common.Threading;
    using Enterprise.Common.Utilities;
    using Enterprise.Configuration.Subsets.Updates;
    using Enterprise.UpdaterFacade.UpdaterServices;

    using static Enterprise.Common.ExceptionHandling;

    [Concurrent]
    public class TransactionalUpdateController : ITransactionalUpdateController
    {
        /// <summary>
        /// Dependency bag shared with derived controllers, which read the same services through it.
        /// </summary>
        [NotNull]
        protected readonly TransactionalUpdateControllerParameters ControllerParameters;

        /// <summary>
        /// Starts as a no-op delegate, so it can be raised without a null check when nothing has
        /// subscribed.
        /// </summary>
        public event Action<int> UpdateProgressReported = Actions.DoNothing;

        public TransactionalUpdateController([NotNull] TransactionalUpdateControllerParameters controllerParameters)
        {
            this.ControllerParameters = controllerParameters;
        }

        [NotNull]
        public UpdateResultCode Update()
        {
            this.ControllerParameters.UpdaterEventsHandler.HandleBasesUpdateStarted();

            // The transaction must be open before RollbackableUpdate runs, because that method
            // either commits it or rolls it back.
            this.ControllerParameters.UpdaterTransactionManager.BeginTransaction();
            var updateResult = this.RollbackableUpdate();

            // Runs for successes and for handled failures alike, because RollbackableUpdate turns
            // handled exceptions into a result; if the rollback fails, the exception skips this
            // step.
            this.SaveBasesStats(updateResult);

            return updateResult.UpdateResultCode;
        }

        public void CancelUpdate()
        {
            this.ControllerParameters.UpdaterService.CancelUpdate();
        }

        protected void UpdateProgressReportedAction(int progress)
        {
            this.UpdateProgressReported(progress);
        }

        [NotNull]
        protected static OperationStatus GetUpdateResultKind(UpdateResultCode resultCode)
        {
            return EnumMapper.Map<UpdateResultCode, OperationStatus>(resultCode);
        }

        [NotNull]
        protected static BasesConsistencyState GetBasesConsistencyState(UpdateResultCode updateResult)
        {
            // UpToDate counts as consistent, just like Success; any other code, such as a failure
            // or a cancel, marks the bases Corrupted.
            return UpdateSucceeded(updateResult) ? BasesConsistencyState.Consistent : BasesConsistencyState.Corrupted;
        }

        [NotNull]
        protected virtual UpdateResult DownloadBases([NotNull] UpdaterOutprocControllersReloadManager updaterOutprocControllersReloadManager)
        {
            // The download, the status update and the reload queuing run as one delegate through
            // the bases guard, and the delegate's return value is the update result.
            return this.ControllerParameters.BasesGuard.ExecuteGuarded(
                delegate
                    {
                        var updateResult = this.ControllerParameters.UpdaterService.Update(this.UpdateProgressReportedAction);

                        // UpToDate means no new bases were distributed, so the consistency state
                        // is left unchanged; every other code records Consistent or Corrupted.
                        if (updateResult.UpdateResultCode != UpdateResultCode.UpToDate)
                        {
                            // We should update any case, if it was possible to distribute new bases
                            this.ControllerParameters.BasesStatusUpdater.OnBasesUpdated(
                                GetBasesConsistencyState(updateResult.UpdateResultCode));
                        }

                        // Only a full Success queues the bases-dependent controllers; they are
                        // reloaded later in PerformUpdate, outside the guard.
                        if (updateResult.UpdateResultCode == UpdateResultCode.Success)
                        {
                            updaterOutprocControllersReloadManager.AddControllersToReload(this.ControllerParameters.BasesDependentControllersToReload);
                        }

                        this.ControllerParameters.Logger.Write(
                            EventSeverity.Information,
                            "TransactionalUpdateController: Bases are downloaded. "
                            + string.Format("result = {0}, resultKind = {1}", updateResult, GetUpdateResultKind(updateResult.UpdateResultCode)));

                        return updateResult;
                    });
        }

        protected static bool UpdateSucceeded(UpdateResultCode updateResult)
        {
            return updateResult == UpdateResultCode.Success || updateResult == UpdateResultCode.UpToDate;
        }

        /// <summary>
        /// Logs the original exception before rolling back and passes the rollback the code derived
        /// from it, for example InternalError for an exception that is not an UpdaterException.
        /// </summary>
        private void ExecuteRollback([NotNull] Exception updateException)
        {
            this.ControllerParameters.Logger.WriteException(updateException);

            this.ControllerParameters.Logger.WriteInformation("Starting bases rollback");
            this.ControllerParameters.BasesGuard.ExecuteGuarded(
                () => { this.ControllerParameters.UpdaterTransactionManager.RollbackUncompletedTransaction(GetUpdateSubsetResultCode(updateException)); });
        }

        [NotNull]
        private UpdateResult RollbackableUpdate()
        {
            // The commit comes only after PerformUpdate returns, so a reload or smoke test that
            // throws leaves the transaction uncommitted for the rollback.
            return CriticalExceptionSafeHandle(
                () =>
                    {
                        var updateResult = this.PerformUpdate();
                        this.ControllerParameters.UpdaterTransactionManager.CommitTransaction();
                        this.SendStatistics(true);
                        return updateResult;
                    },
                exception => 
                    {
                        // Failure order: send failure statistics, wait, roll back, then return the
                        // code derived from the exception as the result.
                        this.SendStatistics(false);
                        // do not remove next string, saves time for async statistics sending
                        WaitForStatisticSend();
                        this.RollbackOnUpdaterException(exception);
                        return UpdateResult.Create(GetUpdateSubsetResultCode(exception));
                    });
        }

        private static void WaitForStatisticSend()
        {
            // A fixed pause of 3000 ms, that is three seconds, before the rollback starts.
            Thread.Sleep(3000);
        }

        private void SendStatistics(bool isUpdateSucceeded)
        {
            // Errors from sending statistics are only logged, so they neither fail a good update
            // nor hide the original error.
            CriticalExceptionSafeHandle(
                () =>
                    {
                        this.ControllerParameters.UpdaterService.SendStatistics(isUpdateSucceeded);
                    },
                exception => this.ControllerParameters.Logger.WriteException(exception));
        }

        private void RollbackOnUpdaterException([NotNull] Exception updateException)
        {
            CriticalExceptionSafeHandle(
                () => this.ExecuteRollback(updateException),
                rollbackException =>
                    {
                        // Carries both the rollback error and the original update exception, so
                        // the caller sees why the rollback was needed and why it failed.
                        throw new RollbackFailedException("Rollback operation failed", rollbackException, updateException);
                    },
                () => this.ControllerParameters.BasesStatusUpdater.OnBasesUpdated(BasesConsistencyState.Corrupted));
        }

        [NotNull]
        private UpdateResult PerformUpdate()
        {
            // A new manager for each update keeps queued controllers from carrying over into the
            // next update.
            var updaterOutprocControllersReloadManager = new UpdaterOutprocControllersReloadManager(this.ControllerParameters.Logger, this.ControllerParameters.ReloadManagerReactiveLogger);

            var updateResult = this.DownloadBases(updaterOutprocControllersReloadManager);

            switch (GetUpdateResultKind(updateResult.UpdateResultCode))
            {
                // A Failed result only raises the event: no reload, no smoke test, and
                // RollbackableUpdate still commits the transaction.
                case OperationStatus.Failed:
                    this.ControllerParameters.UpdaterEventsHandler.HandleBasesDownloadedButNotUpdated();
                    break;
                case OperationStatus.Success:
                    this.ControllerParameters.UpdaterEventsHandler.HandleBasesUpdated();
                    // Common controllers are queued only when updated modules were copied; the
                    // manager skips any that are already queued.
                    if (this.ControllerParameters.UpdatedModulesApplier.ApplyUpdatedModulesIfNeed(updateResult))
                    {
                        updaterOutprocControllersReloadManager.AddControllersToReload(this.ControllerParameters.CommonOutprocControllersToReload);
                    }
                    
                    // The reload comes before the smoke test, so the engine is checked with the
                    // new bases loaded; if either one throws, the update is rolled back.
                    updaterOutprocControllersReloadManager.ReloadEngines();
                    this.ControllerParameters.BasesSmokeTester.PerformBasesSmokeTest();
                    this.ControllerParameters.UpdaterEventsHandler.HandleSmokeTestsCompleted(this.ControllerParameters.BasesStatus.GetIssueDate());
                    break;
                case OperationStatus.UpToDate:
                    break;
                // Canceled and Restarted become an UpdaterException, so they take the rollback
                // path and its code becomes the returned result.
                case OperationStatus.Canceled:
                case OperationStatus.Restarted:
                    throw new UpdaterException(
                        updateResult.UpdateResultCode,
                        AttributeBasedEnumValueLocalizer<UpdateResultCode>.GetLocalizedValue(updateResult.UpdateResultCode, this.ControllerParameters.ResourceProvider));
                default:
                    throw new InvalidEnumValueException(GetUpdateResultKind(updateResult.UpdateResultCode));
            }

            return updateResult;
        }

        private static UpdateResultCode GetUpdateSubsetResultCode([NotNull] Exception updateException)
        {
            // Compilation failures get their own code; any other UpdaterException keeps its
            // ResultCode, and all other exceptions become InternalError.
            if (updateException is AntispamBaseCompilationFailedException)
            {
                return UpdateResultCode.AntispamBaseCompilationFailed;
            }

            var updaterException = updateException as UpdaterException;

            return updaterException?.ResultCode ?? UpdateResultCode.InternalError;
        }

        private void SaveBasesStats([NotNull] UpdateResult result)
        {
            this.ControllerParameters.Logger.WriteInformation("Updating bases information for update resultCode=" + result.UpdateResultCode);

            // The issue date may be null and the file list empty when the bases status cannot
            // supply them, so stats are still written after a failure.
            this.ControllerParameters.ConfigurationContainer.UpdateBasesStats(
                new Interfaces.BasesStats(this.GetIssueDate(), this.GetBlackListFileNames(), result.UpdateResultCode, result.UpdateReport));
        }

        private DateTime? GetIssueDate()
        {
            return this.ControllerParameters.BasesStatus.GetIssueDateOrNull(this.ControllerParameters.Logger);
        }

        [NotNull]
        private IEnumerable<string> GetBlackListFileNames()
        {
            return this.ControllerParameters.BasesStatus.GetBlackListFileNamesOrEmpty(this.ControllerParameters.Logger);
        }
    }
}
