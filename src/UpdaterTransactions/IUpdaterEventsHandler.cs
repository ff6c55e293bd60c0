/*
 * Callbacks for bases update stages: started, downloaded but not applied, applied, and smoke tests
 * completed with the bases issue date.
 */
using System;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface IUpdaterEventsHandler
    {
        void HandleBasesUpdateStarted();
        void HandleBasesDownloadedButNotUpdated();
        void HandleBasesUpdated();
        void HandleSmokeTestsCompleted(DateTime basesIssueDate);
    }
}
