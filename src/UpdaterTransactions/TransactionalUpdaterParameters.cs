/*
 * Bundles what TransactionalUpdater needs: the updater name used in failure messages, the
 * licensing provider and refresher, the configuration manager that clears the crash flag, the
 * persisted status updater that records a license violation, the resource provider, the logger and
 * the update controller it runs.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using Enterprise.Common.Licensing;
    using Enterprise.Common.Localizing;
    using Enterprise.Common.Logging;
    using Enterprise.Configuration;
    using Enterprise.Updater.Tasks.Interfaces;

    /// <summary>
    /// It is necessary to have a large number of objects in the service, so
    /// these objects are collected in a single aggregate object
    /// </summary>
    public sealed class TransactionalUpdaterParameters
    {
        public TransactionalUpdaterParameters(string updaterName,
            IConfigurationManager configurationManager,
            ILicensingStatusProvider licensingStatusProvider,
            IPersistedBasesStatusUpdater configurationContainer,
            ILicensingStatusRefresher licensingStatusRefresher, 
            IResourceProvider resourceProvider, 
            IComponentLogger logger,
            ITransactionalUpdateController updateController)
        {
            this.UpdaterName = updaterName;
            this.ConfigurationManager = configurationManager;
            this.LicensingStatusProvider = licensingStatusProvider;
            this.ConfigurationContainer = configurationContainer;
            this.LicensingStatusRefresher = licensingStatusRefresher;
            this.ResourceProvider = resourceProvider;
            this.Logger = logger;
            this.UpdateController = updateController;
        }

        /// <summary>
        /// The setters are private, and the constructor is the only code that assigns them, so
        /// after construction an instance does not change.
        /// </summary>
        public string UpdaterName { get; private set; }

        public IConfigurationManager ConfigurationManager { get; }

        public ILicensingStatusProvider LicensingStatusProvider { get; private set; }

        public IPersistedBasesStatusUpdater ConfigurationContainer { get; private set; }

        public ILicensingStatusRefresher LicensingStatusRefresher { get; private set; }

        public IResourceProvider ResourceProvider { get; private set; }

        public IComponentLogger Logger { get; private set; }

        public ITransactionalUpdateController UpdateController { get; private set; }
    }
}
