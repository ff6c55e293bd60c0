namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    /// <summary>
    /// Puts updated modules into the product folder and can restore them from backup.
    /// </summary>
    public interface IUpdatedModulesInstaller
    {
        /// <summary>
        /// Copies updated modules files from a temporary folder (PathToProductFolderWithUpdatedModules) to the product folder
        /// </summary>
        void CopyModulesToProductFolder();

        /// <summary>
        /// Restores the modules previously copied to the backup.
        /// </summary>
        void RestoreModulesToProductFolderFromBackup();
    }
}
