/*
 * Installs updated program modules from the bases folder into the installation folder, keeping a
 * backup. CopyModulesToProductFolder reads the module list once and clears the backup folder. It
 * then copies every installed module into the backup under its subfolder, and only after that
 * replaces each installed module with the same-named file from the bases folder.
 * RestoreModulesToProductFolderFromBackup copies the whole backup folder through the file
 * operator. Backup and copy are separate passes, so if a module is missing from the bases, every
 * backup has already been taken when the install stops.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System.IO;
    using System.Linq;

    using Enterprise.Common;
    using Enterprise.Common.Collections;
    using Enterprise.Common.Helpers;
    using Enterprise.Common.Logging;
    using Enterprise.Updater.Tasks.Interfaces;

    public class UpdatedModulesInstaller : IUpdatedModulesInstaller
    {
        [NotNull]
        private readonly ISupportInformationLogger _supportInformationLogger;
        [NotNull]
        private readonly string _installationPath;
        [NotNull]
        private readonly string _basesPath;
        [NotNull]
        private readonly string _backupPath;
        [NotNull]
        private readonly IUpdatingModulesProvider _updatingModulesProvider;
        [NotNull]
        private readonly IFileOperator _fileOperator;

        public UpdatedModulesInstaller(
            [NotNull] ISupportInformationLogger supportInformationLogger,
            [NotNull] string installationPath,
            [NotNull] string basesPath,
            [NotNull] string backupPath,
            [NotNull] IUpdatingModulesProvider updatingModulesProvider,
            [NotNull] IFileOperator fileOperator)
        {
            _supportInformationLogger = supportInformationLogger;
            _installationPath = installationPath;
            _basesPath = basesPath;
            _backupPath = backupPath;
            _updatingModulesProvider = updatingModulesProvider;
            _fileOperator = fileOperator;
        }

        public void CopyModulesToProductFolder()
        {
            // Read once into an array so that both passes work on the same list.
            var modules = _updatingModulesProvider.GetModuleNames().ToArray();

            BackupModulesFromProductFolders(modules);

            CopyModulesFromBasesToProductFolders(modules);
        }

        public void RestoreModulesToProductFolderFromBackup()
        {
            RestoreOldModulesFromBackup();
        }

        [NotNull]
        private string GetDestinationModulePath([NotNull] ModuleDescription module)
        {
            return Path.Combine(_installationPath, GetRelativeModulePath(module));
        }

        [NotNull]
        private static string GetRelativeModulePath([NotNull] ModuleDescription module)
        {
            // Subfolder joined with the file name; this relative path is used under the
            // installation folder and to delete through the file operator.
            return Path.Combine(module.Subfolder, module.Name);
        }

        [NotNull]
        private string GetBackupFolder([NotNull] ModuleDescription module)
        {
            // The backup keeps the same subfolder layout as the installation, so copying the
            // backup tree reproduces the relative paths.
            return Path.Combine(_backupPath, module.Subfolder);
        }

        private void RestoreOldModulesFromBackup()
        {
            _supportInformationLogger.Log($"Restore modules from {_backupPath} ");

            // The predicate accepts every file, so the whole backup tree is copied.
            _fileOperator.CopyFromDirectoryToOperated(_backupPath, _ => true);
        }

        private void BackupModulesFromProductFolders(ModuleDescription[] modules)
        {
            // Clearing first leaves only this run's modules in the backup, so a restore does not
            // bring back older files.
            _fileOperator.ClearFolder(_backupPath, _ => true);

            modules.ForEach(BackupModule);
        }

        private void CopyModulesFromBasesToProductFolders(ModuleDescription[] modules)
        {
            modules.ForEach(CopyModule);
        }

        private void BackupModule([NotNull] ModuleDescription module)
        {
            var backupFolder = GetBackupFolder(module);
            PathHelper.EnsureDirectoryExists(backupFolder);
            // Overwrites any existing backup copy; if the installed module does not exist,
            // File.Copy throws, which stops the install before any module is replaced.
            File.Copy(GetDestinationModulePath(module), Path.Combine(backupFolder, module.Name), true);
        }

        private void CopyModule([NotNull] ModuleDescription module)
        {
            // The source is looked up by name directly in the bases folder; the subfolder applies
            // only to the destination.
            var sourceModulePath = Path.Combine(_basesPath, module.Name);

            if (!File.Exists(sourceModulePath))
            {
                _supportInformationLogger.Log($"Module {sourceModulePath} was not found in bases");
                throw new ModuleNotFoundException();
            }

            var destinationModulePath = GetDestinationModulePath(module);
            _supportInformationLogger.Log($"Replacing file {destinationModulePath} with file {sourceModulePath}");
            // The old file is deleted by its relative path first, because the File.Copy below does
            // not overwrite and would throw if the destination still existed.
            _fileOperator.DeleteFilePossiblyLockedByProcess(GetRelativeModulePath(module));
            File.Copy(sourceModulePath, destinationModulePath);
        }
    }
}
