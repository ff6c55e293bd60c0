/*
 * Bundles the file operator, the database, backup and corrupted-bases paths, and the supporting
 * services from which a bases backuper is built. StorageAwareBasesBackuper, for example, passes it
 * to its base constructor. The constructor sets each value once. The private setters stop code
 * outside this class from changing them later.
 */
using Enterprise.Common.Logging;
using Enterprise.Common.Services;
using Enterprise.Updater.Tasks.Interfaces;

namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    public class BasesBackuperArguments
    {
        /// <summary>
        /// No argument is validated here; null paths or services are stored as given.
        /// </summary>
        public BasesBackuperArguments(IFileOperator fileOperator, string databasePath, string databaseBackupPath, 
            string corruptedBasesPath, IStoppable watchdogStopper, IComponentLogger<BasesBackuperEvents> logger,
            IUpdatedModulesInstaller updatedModulesInstaller)
        {
            FileOperator = fileOperator;
            DatabasePath = databasePath;
            DatabaseBackupPath = databaseBackupPath;
            CorruptedBasesPath = corruptedBasesPath;
            WatchdogStopper = watchdogStopper;
            Logger = logger;
            UpdatedModulesInstaller = updatedModulesInstaller;
        }

        public IFileOperator FileOperator { get; private set; }

        public string DatabasePath { get; private set; }

        public string DatabaseBackupPath { get; private set; }

        public string CorruptedBasesPath { get; private set; }

        public IStoppable WatchdogStopper { get; private set; }

        public IComponentLogger<BasesBackuperEvents> Logger { get; private set; }

        public IUpdatedModulesInstaller UpdatedModulesInstaller { get; private set; }
    }
}
