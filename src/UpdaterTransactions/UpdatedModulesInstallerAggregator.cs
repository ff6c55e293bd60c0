/*
 * Presents several module installers as one installer: install and restore are each forwarded to
 * every installer passed to the constructor.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System.Collections.Generic;

    using Enterprise.Common;
    using Enterprise.Common.Collections;

    public sealed class UpdatedModulesInstallerAggregator : IUpdatedModulesInstaller
    {
        [NotNull]
        private readonly IEnumerable<IUpdatedModulesInstaller> _installers;

        /// <summary>
        /// The params array is stored as it is, so any number of installers can be given; with
        /// none, both methods do nothing.
        /// </summary>
        public UpdatedModulesInstallerAggregator([NotNull] [ItemNotNull] params IUpdatedModulesInstaller[] installers)
        {
            _installers = installers;
        }

        public void CopyModulesToProductFolder()
        {
            _installers.ForEach(installer => installer.CopyModulesToProductFolder());
        }

        public void RestoreModulesToProductFolderFromBackup()
        {
            _installers.ForEach(installer => installer.RestoreModulesToProductFolderFromBackup());
        }
    }
}
