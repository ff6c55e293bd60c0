/*
 * Carries the dependencies that UpdateTaskLoggingWrapper needs as one immutable object: the
 * constructor stores each argument unchanged in a get-only property. The type parameter lets a
 * caller supply a product-specific notifier type, which is constrained to the notifier interface
 * the wrapper consumes. No argument is checked for null here.
 */
using System;
using Enterprise.Common.Localizing;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Solveno.Integration.Interfaces;
using Enterprise.Logging.AdvancedProtection;
using Enterprise.Scheduling.Remote;

namespace Enterprise.Updater.Tasks
{
    public class UpdateTaskLoggingWrapperParameters<TSolvenoNotifier> : IUpdateTaskLoggingWrapperParameters<TSolvenoNotifier>
        where TSolvenoNotifier : IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase>
    {
        public UpdateTaskLoggingWrapperParameters(IBasesIssueDateProvider basesIssueDateProvider
            , Func<IUpdateStatus> getUpdateStatus
            , IResourceProvider resourceProvider
            , IComponentLogger<UpdaterEventType> logger
            , TSolvenoNotifier solvenoEventsNotifier
            , IProgressReporter wrappedTask
            , IUpdateLoggingFacility loggingFacility
            , string componentName="")
        {
            BasesIssueDateProvider = basesIssueDateProvider;
            GetUpdateStatus = getUpdateStatus;
            ResourceProvider = resourceProvider;
            Logger = logger;
            SolvenoEventsNotifier = solvenoEventsNotifier;
            WrappedTask = wrappedTask;
            LoggingFacility = loggingFacility;
            ComponentName = componentName;
        }

        public IBasesIssueDateProvider BasesIssueDateProvider { get; }
        public Func<IUpdateStatus> GetUpdateStatus { get; }
        public IResourceProvider ResourceProvider { get; }
        public IComponentLogger<UpdaterEventType> Logger { get; }
        public TSolvenoNotifier SolvenoEventsNotifier { get; }
        public IProgressReporter WrappedTask { get; }
        public IUpdateLoggingFacility LoggingFacility { get; }
        public string ComponentName { get; }
    }
}
