using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Solveno.Integration.Interfaces;
using Enterprise.Logging.AdvancedProtection;
using Enterprise.Scheduling.Remote;
using System;

namespace Enterprise.Updater.Tasks
{
    /// <summary>
    ///     Container for needed parameters in LoggingWrapper
    /// </summary>
    /// <typeparam name="TSolvenoNotifier"> Type of producte specific Solveno notifier </typeparam>
    public interface IUpdateTaskLoggingWrapperParameters<out TSolvenoNotifier> where TSolvenoNotifier : IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase>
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
        ///     Notifier of Solveno events
        /// </summary>
        TSolvenoNotifier SolvenoEventsNotifier { get; }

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
