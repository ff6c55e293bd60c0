/*
 * On rollback, asks every process service instance controller to reload its process.
 */
using Enterprise.Common.Collections;
using Enterprise.Common.Services.ServiceProcessManagement;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public sealed class AggregatedProcessReloaderOnRollback : IRollbackActionsPerformer
    {
        private readonly IProcessServiceInstanceController[] _processServiceInstanceControllers;

        public AggregatedProcessReloaderOnRollback(IProcessServiceInstanceController[] processServiceInstanceControllers)
        {
            _processServiceInstanceControllers = processServiceInstanceControllers;
        }

        public void DoActionsOnRollback()
        {
            // Reloads are requested with waitUntilCompleted set to false, and each controller is
            // reached in array order.
            _processServiceInstanceControllers.ForEach(controller => controller.Reload(waitUntilCompleted: false));
        }
    }
}
