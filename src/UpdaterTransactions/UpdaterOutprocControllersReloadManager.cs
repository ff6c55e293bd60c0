/*
 * Collects the out-of-process service controllers that must reload after an update, then reloads
 * them in one step. Callers add controllers as update stages succeed, and duplicates are skipped.
 * ReloadEngines reloads each controller in the order it was added and then logs an EngineReloaded
 * event. If an exception reaches the handler, it is logged and rethrown as an UpdaterException
 * with the AntispamBaseCompilationFailed code.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using Enterprise.Common;
    using Enterprise.Common.Logging;
    using Enterprise.Common.Services.ServiceProcessManagement;
    using Enterprise.Configuration.Subsets.Updates;

    using static Enterprise.Common.ExceptionHandling;

    public class UpdaterOutprocControllersReloadManager
    {
        [NotNull]
        private readonly List<IProcessServiceInstanceController> _controllersToReload = new List<IProcessServiceInstanceController>();
        [NotNull]
        private readonly IComponentLogger _componentLogger;
        [NotNull]
        private readonly IComponentLogger<UpdaterOutprocControllersReloadManagerEvents> _reactiveLogger;

        public UpdaterOutprocControllersReloadManager(
            [NotNull] IComponentLogger componentLogger,
            [NotNull] IComponentLogger<UpdaterOutprocControllersReloadManagerEvents> reactiveLogger)
        {
            _componentLogger = componentLogger;
            _reactiveLogger = reactiveLogger;
        }

        public void AddControllersToReload([NotNull] [ItemNotNull] params IProcessServiceInstanceController[] controllerToReload)
        {
            // The filter runs lazily while AddRange inserts, so Contains also sees controllers
            // added earlier in the same call; repeats within one array are skipped along with
            // those already queued.
            _controllersToReload.AddRange(controllerToReload.Where(controller => !_controllersToReload.Contains(controller)));
        }

        public void ReloadEngines()
        {
            CriticalExceptionSafeHandle(
                () =>
                {
                    // List.ForEach stops at the first controller whose Reload throws, so the later
                    // controllers are not reloaded and EngineReloaded is not logged.
                    _controllersToReload.ForEach(
                        controllerToReload => controllerToReload.Reload(false));

                    _reactiveLogger.Write(UpdaterOutprocControllersReloadManagerEvents.EngineReloaded);
                },
                exception =>
                {
                    _componentLogger.WriteException(exception);
                    // Every reload failure gets the compilation-failed code, and
                    // TransactionalUpdateController rolls back and reports that code.
                    throw new UpdaterException(UpdateResultCode.AntispamBaseCompilationFailed, "Outprocs reload failed", exception);
                });
        }
    }
}
