/*
 * Holds every dependency the transactional update controller uses; all are set once in the
 * constructor and exposed through get-only properties. The controller reads them through its
 * ControllerParameters field. The transaction manager and updater service drive the download, and
 * the bases guard and status updater wrap it. The events handler, modules applier, smoke tester
 * and the two controller arrays decide what happens after a successful download. The configuration
 * container, bases status and logger record the outcome.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using Enterprise.Common.Licensing;
    using Enterprise.Common.Localizing;
    using Enterprise.Common.Logging;
    using Enterprise.Common.Scheduling;
    using Enterprise.Common.Services.ServiceProcessManagement;
    using Enterprise.Common.Threading;
    using Enterprise.UpdaterFacade.UpdaterServices;
    using Enterprise.Updater.Tasks.Interfaces;

    public class TransactionalUpdateControllerParameters
    {
        public TransactionalUpdateControllerParameters(
            IPersistedBasesStatusUpdater configurationContainer, 
            IResourceProvider resourceProvider,
            IUpdaterTransactionManager updaterTransactionManager,
            IBasesSmokeTester basesSmokeTester,
            IUpdaterService updaterService, 
            IComponentLogger logger,
            IComponentLogger<UpdaterOutprocControllersReloadManagerEvents> reloadManagerReactiveLogger, 
            IReadWriteGuard basesGuard, 
            IBasesStatusUpdater basesStatusUpdater,
            IBasesStatus basesStatus, 
            IUpdaterEventsHandler updaterEventsHandler, 
            IUpdatedModulesApplier updatedModulesApplier,
            IProcessServiceInstanceController[] basesDependentControllersToReload,
            IProcessServiceInstanceController[] commonOutprocControllersToReload)
        {
            this.ConfigurationContainer = configurationContainer;
            this.ResourceProvider = resourceProvider;
            this.UpdaterTransactionManager = updaterTransactionManager;
            this.BasesSmokeTester = basesSmokeTester;
            this.UpdaterService = updaterService;
            this.Logger = logger;
            this.ReloadManagerReactiveLogger = reloadManagerReactiveLogger;
            this.BasesGuard = basesGuard;
            this.BasesStatusUpdater = basesStatusUpdater;
            this.BasesStatus = basesStatus;
            this.UpdaterEventsHandler = updaterEventsHandler;
            this.UpdatedModulesApplier = updatedModulesApplier;
            // Bases-dependent controllers are queued after a Success download; the common
            // out-of-process controllers are queued only when updated modules were applied.
            this.BasesDependentControllersToReload = basesDependentControllersToReload;
            this.CommonOutprocControllersToReload = commonOutprocControllersToReload;
        }

        /// <summary>
        /// After each update, the controller writes BasesStats here, with the issue date, blacklist
        /// file names, result code and report.
        /// </summary>
        public IPersistedBasesStatusUpdater ConfigurationContainer { get; }

        public IResourceProvider ResourceProvider { get; }

        public IUpdaterTransactionManager UpdaterTransactionManager { get; }

        public IBasesSmokeTester BasesSmokeTester { get; }

        public IUpdaterService UpdaterService { get; }

        public IBasesStatusUpdater BasesStatusUpdater { get; }

        public IComponentLogger Logger { get; }

        /// <summary>
        /// Passed to the reload manager created for each update, which writes EngineReloaded
        /// through it after reloading.
        /// </summary>
        public IComponentLogger<UpdaterOutprocControllersReloadManagerEvents> ReloadManagerReactiveLogger { get; }

        /// <summary>
        /// Both the download and any rollback run through this guard.
        /// </summary>
        public IReadWriteGuard BasesGuard { get; }

        public IBasesStatus BasesStatus { get; }

        public IUpdaterEventsHandler UpdaterEventsHandler { get; }

        public IUpdatedModulesApplier UpdatedModulesApplier { get; }

        public IProcessServiceInstanceController[] BasesDependentControllersToReload { get; }

        public IProcessServiceInstanceController[] CommonOutprocControllersToReload { get; }
    }
}
