/*
 * Wraps another task so that each run is followed by logging of its outcome. Execute reads the
 * update status, runs the wrapped task, then reads the status again, and LogResult uses both
 * readings to decide what to write. Every handled final state goes to the logging facility along
 * with the issue date and the start reason. A failure also writes a component log entry and raises
 * a Solveno error event. A success that follows a recorded failure also writes a restoration entry
 * and raises a Solveno event. TryAbort and ReportProgress pass straight through to the wrapped
 * task.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Common.Scheduling;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Solveno.Integration.Interfaces;
using Enterprise.Logging.AdvancedProtection;
using Enterprise.Resources.Strings;
using Enterprise.Scheduling;
using Enterprise.Scheduling.Remote;

namespace Enterprise.Updater.Tasks
{
    public class UpdateTaskLoggingWrapper : IProgressReporter, ITask
    {
        private readonly IBasesIssueDateProvider _basesIssueDateProvider;
        private readonly Func<IUpdateStatus> _getUpdateStatus;
        private readonly IResourceProvider _resourceProvider;
        private readonly IComponentLogger<UpdaterEventType> _logger;
        private readonly IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase> _solvenoEventsNotifier;
        private readonly IProgressReporter _wrappedTask;
        private readonly IUpdateLoggingFacility _loggingFacility;
        private readonly SolvenoEventSettings _basesUpdateRestoredEventSettings;
        private readonly string _componentName;

        public UpdateTaskLoggingWrapper(IUpdateTaskLoggingWrapperParameters<IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase>> parameters
            , SolvenoEventSettings basesUpdateRestoredEventSettings)
        {
            _basesIssueDateProvider = parameters.BasesIssueDateProvider;
            _getUpdateStatus = parameters.GetUpdateStatus.ToNotNullResultGuarded();
            _resourceProvider = parameters.ResourceProvider;
            _logger = parameters.Logger;
            _solvenoEventsNotifier = parameters.SolvenoEventsNotifier;
            _wrappedTask = parameters.WrappedTask;
            _loggingFacility = parameters.LoggingFacility;
            _componentName = parameters.ComponentName;
            _basesUpdateRestoredEventSettings = basesUpdateRestoredEventSettings;
        }

        public void Execute(TaskStartReason taskStartReason)
        {
            // The status must be read before the wrapped task runs, because LogResult compares it
            // with the status afterwards to detect recovery from a failure.
            var statusBeforeUpdate = this.GetLastUpdateStatus();
            _wrappedTask.Execute(taskStartReason);
            this.LogResult(taskStartReason, statusBeforeUpdate);
        }

        public void TryAbort()
        {
            _wrappedTask.TryAbort();
        }

        public object ReportProgress()
        {
            return _wrappedTask.ReportProgress();
        }

        private LastUpdateState GetLastUpdateStatus()
        {
            return _getUpdateStatus().Status;
        }

        private void LogResult(TaskStartReason taskStartReason, LastUpdateState statusBeforeUpdate)
        {
            // Each call to the status delegate here, on the next line and in LogUpdateFailure
            // invokes it again, so each reads the status as it stands at that moment.
            var currentUpdateStatus = GetLastUpdateStatus();
            // A missing issue date becomes the default value of its type, so the logging facility
            // is still called.
            var issueDate = _getUpdateStatus().IssueDate.GetValueOrDefault();

            switch (currentUpdateStatus)
            {
                case LastUpdateState.Successful:
                    // Example: a previous run ended in Failure and this one in Successful, so the
                    // restoration entry and event come first, then the regular record; Successful
                    // after Successful writes only the regular record.
                    if (statusBeforeUpdate == LastUpdateState.Failure)
                    {
                        LogUpdatedSuccessfullyAfterFailure();
                    }

                    _loggingFacility.LogBasesUpdated(issueDate, currentUpdateStatus, taskStartReason);
                    break;
                case LastUpdateState.Failure:
                    LogUpdateFailure();

                    _loggingFacility.LogBasesUpdated(issueDate, currentUpdateStatus, taskStartReason);
                    break;
                case LastUpdateState.Aborted:
                    LogUpdateAborted();

                    // WE DON'T write notification about interruption and about restoration of the update, because these events aren't critical, but intermediate
                    _loggingFacility.LogBasesUpdated(issueDate, currentUpdateStatus, taskStartReason);
                    break;
                case LastUpdateState.Unknown:
                    _loggingFacility.LogBasesUpdated(issueDate, currentUpdateStatus, taskStartReason);
                    break;
                // A value outside the four handled states is not logged at all; it throws instead.
                default:
                    // should never hapen
                    throw new InvalidEnumValueException(currentUpdateStatus);
            }
        }

        private void LogUpdateAborted()
        {
            // An aborted run writes only an information entry; no Solveno event is raised.
            _logger.WriteInformation(_resourceProvider.GetString_Updater_TaskAborted(_basesIssueDateProvider.GetFormattedBasesIssueDate(), _componentName));
        }

        private void LogUpdateFailure()
        {
            // A Failure status must carry a result code; without one this throws
            // ArgumentException, so the LogBasesUpdated call in the Failure branch is not reached.
            var lastUpdateResult = _getUpdateStatus().ResultCode;

            if (lastUpdateResult == null)
            {
                throw new ArgumentException("Null result code");
            }

            // The same text, built from the formatted bases issue date, the component name and the
            // result code localized through its enum attributes, goes to both the log and the
            // Solveno event.
            var description = _resourceProvider.GetString_Updater_TaskFailed(
                _basesIssueDateProvider.GetFormattedBasesIssueDate(),
                _componentName,
                AttributeBasedEnumValueLocalizer<UpdateResultCode>.GetLocalizedValue(lastUpdateResult.Value, _resourceProvider));
            _logger.Write(description, UpdaterEventType.UpdateFailed);
            // The error event settings come from the notifier's own factory, whereas the restored
            // event uses the settings passed to the constructor.
            _solvenoEventsNotifier.NotifyEvent(_solvenoEventsNotifier.SolvenoEventSettingsFactory.CreateBasesUpdateErrorEventSettings().ToSolvenoEventWithDescription(description));
        }

        private void LogUpdatedSuccessfullyAfterFailure()
        {
            var description = _resourceProvider.GetString_Updater_TaskFinished(
                _basesIssueDateProvider.GetFormattedBasesIssueDate(),
                _componentName);
            _logger.Write(description, UpdaterEventType.UpdateRestored);
            _solvenoEventsNotifier.NotifyEvent(_basesUpdateRestoredEventSettings.ToSolvenoEventWithDescription(description));
        }
    }
}
