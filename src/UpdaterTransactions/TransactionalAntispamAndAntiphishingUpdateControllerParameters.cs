/*
 * Adds a second updater service and a second set of bases-dependent controllers to the shared
 * controller parameters, so one parameter object can describe an antispam update and an
 * antiphishing update together. The antispam service and antispam controllers go to the base class
 * as its UpdaterService and BasesDependentControllersToReload. The antiphishing ones are kept only
 * in this class's own properties. The common out-of-process controllers are shared through the
 * base.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using Enterprise.Common;
    using Enterprise.Common.Licensing;
    using Enterprise.Common.Localizing;
    using Enterprise.Common.Logging;
    using Enterprise.Common.Services.ServiceProcessManagement;
    using Enterprise.Common.Threading;
    using Enterprise.UpdaterFacade.UpdaterServices;
    using Enterprise.Updater.Tasks.Interfaces;

    public class TransactionalAntispamAndAntiphishingUpdateControllerParameters : TransactionalUpdateControllerParameters
    {
        /// <summary>
        /// The antiphishing updater service is not passed to the base constructor, so code that
        /// reads only base properties sees just the antispam side.
        /// </summary>
        public TransactionalAntispamAndAntiphishingUpdateControllerParameters(
            IPersistedBasesStatusUpdater configurationContainer,
            IResourceProvider resourceProvider,
            IUpdaterTransactionManager updaterTransactionManager,
            IBasesSmokeTester basesSmokeTester,
            IUpdaterService antispamUpdaterService,
            IUpdaterService antiphishingUpdaterService,
            IComponentLogger logger,
            IComponentLogger<UpdaterOutprocControllersReloadManagerEvents> reloadManagerReactiveLogger,
            IReadWriteGuard basesGuard,
            IBasesStatusUpdater basesStatusUpdater,
            IBasesStatus basesStatus,
            IUpdaterEventsHandler updaterEventsHandler,
            IUpdatedModulesApplier updatedModulesApplier,
            [NotNull] IProcessServiceInstanceController[] antispamBasesDependentControllerToReload,
            [NotNull] IProcessServiceInstanceController[] antiphishingBasesDependentControllerToReload,
            [NotNull] IProcessServiceInstanceController[] commonOutprocControllersToReload)
            : base(
                  configurationContainer,
                  resourceProvider,
                  updaterTransactionManager,
                  basesSmokeTester,
                  antispamUpdaterService,
                  logger,
                  reloadManagerReactiveLogger,
                  basesGuard,
                  basesStatusUpdater,
                  basesStatus,
                  updaterEventsHandler,
                  updatedModulesApplier,
                  antispamBasesDependentControllerToReload,
                  commonOutprocControllersToReload)
        {
            AntiphishingUpdaterService = antiphishingUpdaterService;
            AntiphishingBasesDependentControllerToReload = antiphishingBasesDependentControllerToReload;
        }

        /// <summary>
        /// This property has a public setter, unlike the other members here and in the base class,
        /// so the antiphishing service can be replaced after construction.
        /// </summary>
        public IUpdaterService AntiphishingUpdaterService { get; set; }

        [NotNull]
        public IProcessServiceInstanceController[] AntiphishingBasesDependentControllerToReload { get; }
    }
}
