using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Ksc.Integration.Interfaces;
using Enterprise.Logging.AdvancedProtection;
using Enterprise.Scheduling.Remote;
using System;

namespace Enterprise.Updater.Tasks
{
    /// <summary>
    ///     Container for needed parameters in LoggingWrapper
    /// </summary>
    /// <typeparam name="TKscNotifier"> Type of producte specific ksc notifier </typeparam>
    public interface IUpdateTaskLoggingWrapperParameters<out TKscNotifier> where TKscNotifier : IProductSpecificKscEventsNotifier<KscEventSettingsFactoryBase>
    {
        /// <summary>
        ///     Object for providing release date of antivirus databases
        /// </summary>
        IBasesIssueDateProvider BasesIssueDateProvider { get; }

        /// <summary>
        ///     Method for getting lastest info about update
        /// </summary>
        Func<IUpdateStatus> GetUpdateStatus { get; }

        /// <summary>
        ///     Localization service
        /// </summary>
        IResourceProvider ResourceProvider { get; }

        /// <summary>
        ///     Logger
        /// </summary>
        IComponentLogger<UpdaterEventType> Logger { get; }

        /// <summary>
        ///     Notifier of KSC events
        /// </summary>
        TKscNotifier KscEventsNotifier { get; }

        /// <summary>
        ///     Progress reporter to wrap
        /// </summary>
        IProgressReporter WrappedTask { get; }

        /// <summary>
        ///     Storage for logs
        /// </summary>
        IUpdateLoggingFacility LoggingFacility { get; }

        /// <summary>
        ///     Name of the component
        /// </summary>
        string ComponentName { get; }
    }
}
