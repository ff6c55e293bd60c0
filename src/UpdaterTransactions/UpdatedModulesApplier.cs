/*
 * Decides after a successful update whether new program modules should be installed. It returns
 * false when a disable marker file exists in the product binary directory, or when the updater did
 * not request a service restart. Otherwise it copies the modules and returns true, which makes the
 * controller queue the common controllers for reload.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System.Linq;

    using Enterprise.Common;
    using Enterprise.UpdaterFacade.UpdaterServices;

    public class UpdatedModulesApplier : IUpdatedModulesApplier
    {
        /// <summary>
        /// The requested-action value that is the only one that allows modules to be installed.
        /// </summary>
        private const string RestartServiceRequested = "restart_service";
        
        [NotNull]
        private readonly IUpdatedModulesInstaller _updatedModulesInstaller;

        public UpdatedModulesApplier([NotNull] IUpdatedModulesInstaller updatedModulesInstaller)
        {
            _updatedModulesInstaller = updatedModulesInstaller;
        }

        public bool ApplyUpdatedModulesIfNeed([NotNull] UpdateResult updateResult)
        {
            // The marker check comes first, so a present file blocks the install even when a
            // restart was requested.
            if (SpecialBehaviourFileExistsChecker.DoesFileExistInProductBinaryDirectory("disable_modules_autoupdate.enabler"))
            {
                return false;
            }

            if (!updateResult.UpdaterRequestedActions.Contains(RestartServiceRequested))
            {
                return false;
            }

            _updatedModulesInstaller.CopyModulesToProductFolder();
                
            return true;
        }
    }
}
