/*
 * Downloads the antispam bases and then the antiphishing bases inside the bases guard, and merges
 * both results into one. Progress is split evenly: antispam fills the first half and antiphishing
 * the second. If the antispam download fails, the bases status is updated and the method returns
 * at once, so antiphishing is not tried. Reload of dependent controllers is queued separately for
 * each service, and only when that service returns Success.
 */
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.UpdaterFacade.UpdaterServices;
using System.Linq;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class TransactionalAntispamAndAntiphishingDownloadUpdateController : TransactionalUpdateController
    {
        private readonly TransactionalAntispamAndAntiphishingUpdateControllerParameters _controllerParameters;

        public TransactionalAntispamAndAntiphishingDownloadUpdateController(TransactionalAntispamAndAntiphishingUpdateControllerParameters controllerParameters)
            : base(controllerParameters)
        {
            _controllerParameters = controllerParameters;
        }

        protected override UpdateResult DownloadBases(UpdaterOutprocControllersReloadManager updaterOutprocControllersReloadManager)
        {
            return ControllerParameters.BasesGuard.ExecuteGuarded
            (() =>
            {
                // Example: antispam at 40 percent is reported as 20 percent overall.
                var antispamUpdateResult = ControllerParameters.UpdaterService.Update(percentsComplete => UpdateProgressReportedAction(percentsComplete/2));

                ControllerParameters.Logger.Write(EventSeverity.Diagnostic, "TransactionalUpdateController: Antispam x64 bases are downloaded. " +
                                                      string.Format("result = {0}, resultKind = {1}", antispamUpdateResult, GetUpdateResultKind(antispamUpdateResult.UpdateResultCode)));

                if (!UpdateSucceeded(antispamUpdateResult.UpdateResultCode))
                {
                    // Because this early return skips the aggregate step below, the bases status
                    // must be updated from the failure code here.
                    ControllerParameters.BasesStatusUpdater.OnBasesUpdated(GetBasesConsistencyState(antispamUpdateResult.UpdateResultCode));

                    return antispamUpdateResult;
                }
                
                // Reload is queued only for a real update, not for other successful codes such as
                // UpToDate.
                if (antispamUpdateResult.UpdateResultCode == UpdateResultCode.Success)
                {
                    updaterOutprocControllersReloadManager.AddControllersToReload(ControllerParameters.BasesDependentControllersToReload);
                }

                // Example: antiphishing at 40 percent is reported as 50 + 20 = 70 percent overall.
                var antiphishingUpdateResult = _controllerParameters.AntiphishingUpdaterService.Update(percentsComplete => UpdateProgressReportedAction(50 + percentsComplete/2));

                ControllerParameters.Logger.Write(EventSeverity.Diagnostic, "TransactionalUpdateController: Antiphishing x86 bases are downloaded. " +
                                                 string.Format("result = {0}, resultKind = {1}", antiphishingUpdateResult, GetUpdateResultKind(antiphishingUpdateResult.UpdateResultCode)));

                // Unlike an antispam failure, an antiphishing failure does not return here; it is
                // carried into the merged result.
                if (antiphishingUpdateResult.UpdateResultCode == UpdateResultCode.Success)
                {
                    updaterOutprocControllersReloadManager.AddControllersToReload(_controllerParameters.AntiphishingBasesDependentControllerToReload);
                }

                var downloadResult = GetAggregatedUpdateResult(antispamUpdateResult, antiphishingUpdateResult);

                // If both services are UpToDate, the bases status is left as it is; any other
                // merged result, including an antiphishing failure code, is passed to the status
                // updater.
                if (downloadResult.UpdateResultCode != UpdateResultCode.UpToDate)
                {
                    ControllerParameters.BasesStatusUpdater.OnBasesUpdated(GetBasesConsistencyState(downloadResult.UpdateResultCode));
                }

                ControllerParameters.Logger.Write(EventSeverity.Diagnostic, "TransactionalUpdateController: Bases are downloaded. " +
                                                 string.Format("result = {0}, resultKind = {1}", downloadResult, GetUpdateResultKind(downloadResult.UpdateResultCode)));

                return downloadResult;
            });
        }

        /// <summary>
        /// Antispam is known to have succeeded here. Result is UpToDate only if both are,
        /// the antiphishing code if it failed, else Success.
        /// </summary>
        private UpdateResult GetAggregatedUpdateResult(UpdateResult antispamUpdateResult, UpdateResult antiphishingUpdateResult)
        {
            // Requested actions and reports are merged with antiphishing first, then antispam; the
            // two reports are joined by a newline.
            var updaterRequestedActions = antiphishingUpdateResult.UpdaterRequestedActions.Concat(antispamUpdateResult.UpdaterRequestedActions).ToArray();
            var updateReport = antiphishingUpdateResult.UpdateReport + System.Environment.NewLine + antispamUpdateResult.UpdateReport;

            if (antiphishingUpdateResult.UpdateResultCode == UpdateResultCode.UpToDate && antispamUpdateResult.UpdateResultCode == UpdateResultCode.UpToDate)
            {
                return new UpdateResult(UpdateResultCode.UpToDate, updaterRequestedActions, updateReport);
            }

            // Example: antispam Success and antiphishing returning a failure code gives that
            // failure code; antispam UpToDate and antiphishing Success gives Success.
            if (!UpdateSucceeded(antiphishingUpdateResult.UpdateResultCode))
            {
                return new UpdateResult(antiphishingUpdateResult.UpdateResultCode, updaterRequestedActions, updateReport);
            }

            // Covers antispam UpToDate with antiphishing succeeding, and the reverse.
            return new UpdateResult(UpdateResultCode.Success, updaterRequestedActions, updateReport);
        }
    }
}
