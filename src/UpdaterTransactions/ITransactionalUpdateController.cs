/*
 * Runs an update and returns its result code. It also allows cancelling the update and raises an
 * integer progress event.
 */
using System;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public interface ITransactionalUpdateController
    {
        event Action<int> UpdateProgressReported;
        UpdateResultCode Update();

        void CancelUpdate();
    }
}
