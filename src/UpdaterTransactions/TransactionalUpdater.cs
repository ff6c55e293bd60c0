/*
 * Wraps the update controller as a scheduled task that reports progress. The constructor
 * subscribes to the controller's progress event and keeps the last percentage in
 * _percentsComplete, which ReportProgress returns; Execute sets it to zero at the start and at the
 * end. Execute checks the license, runs one update, refreshes licensing when anything changed,
 * logs UpdaterExceptions, and always clears the process-crashed flag. TryAbort passes cancellation
 * on to the controller.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using Enterprise.Common;
    using Enterprise.Common.Localizing;
    using Enterprise.Common.Logging;
    using Enterprise.Common.Scheduling;
    using Enterprise.Common.Threading;
    using Enterprise.Configuration;
    using Enterprise.Configuration.Subsets.Diagnostics;
    using Enterprise.Configuration.Subsets.Updates;
    using Enterprise.Scheduling;
    using Enterprise.Scheduling.Remote;

    /// <summary>
    /// This service controls bases updating, and it contains updating transactional mechanism.
    /// </summary>
    [Concurrent]
    public sealed class TransactionalUpdater : IProgressReporter, ITask
    {
        private readonly TransactionalUpdaterParameters _parameters;

        private int _percentsComplete;

        public TransactionalUpdater(TransactionalUpdaterParameters parameters)
        {
            this._parameters = parameters;

            // The handler only stores the value; ReportProgress reads the same int field without a
            // lock.
            parameters.UpdateController.UpdateProgressReported +=
                percentsComplete => 
                    {
                        this._percentsComplete = percentsComplete;
                    };
        }

        public object ReportProgress()
        {
            return new ProgressInfo(this._percentsComplete);
        }

        public void Execute(TaskStartReason taskStartReason)
        {
            var logger = this._parameters.Logger;

            try
            {
                this._percentsComplete = 0;

                if (!this._parameters.LicensingStatusProvider.GetLicensingStatusInfo().IsUpdateAllowed)
                {
                    logger.Write(EventSeverity.Verbose, "TransactionalUpdater: update cannot be started because of license violation.");
                    this._parameters.ConfigurationContainer.SetUpdateFailedDueToLicenseViolationStatus();
                    // Returning here still runs the finally block, so the crash flag is cleared
                    // even when the update is refused.
                    return;
                }

                var updateResultCode = this._parameters.UpdateController.Update();
                logger.Write(EventSeverity.Verbose, "TransactionalUpdater: update completed.");

                // Every code except UpToDate triggers a refresh, including failure codes that the
                // controller returns without throwing.
                if (updateResultCode != UpdateResultCode.UpToDate)
                {
                    logger.Write(EventSeverity.Information, "TransactionalUpdater: Something was updated. Refreshing licensing status.");
                    this._parameters.LicensingStatusRefresher.RefreshLicensingStatus();
                }
            }
            catch (UpdaterException updaterException)
            {
                // Only UpdaterException is caught; any other exception leaves Execute after the
                // finally block has run.
                logger.Write(
                    EventSeverity.Error,
                    this._parameters.ResourceProvider.GetString_Updater_UpdateFailed(
                        updaterException.ToString(),
                        this._parameters.UpdaterName));
            }
            finally
            {
                // Runs on every exit path: success, license refusal, a caught UpdaterException, or
                // an exception that propagates.
                this._parameters.ConfigurationManager.Modify<IProcessCrashSubset>(subset => { subset.IsProcessCrashed = false; });
                this._percentsComplete = 0;
            }
        }

        public void TryAbort()
        {
            this._parameters.UpdateController.CancelUpdate();
        }
    }
}
