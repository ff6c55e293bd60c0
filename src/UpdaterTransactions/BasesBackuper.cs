/*
 * Keeps a backup of the working database folder and restores from it, doing all file work through
 * the FileOperator in the shared arguments. Every copy, clear and comparison uses
 * ShouldFileBeProcessed as its filter, which drops lock files and then defers to the subclass hook
 * ShouldFileBeProcessedCore. A restore first saves the current bases to the corrupted-bases
 * folder, then clears the working folder, then copies the backup back and restores modules.
 * AreBasesModified compares the working and backup trees recursively.
 */
namespace Enterprise.Updater.Tasks.UpdaterTransactions
{
    using System;
    using System.IO;
    using System.Linq;
    using Enterprise.Common;
    using Enterprise.Common.Helpers;
    using Enterprise.Common.Logging;

    public abstract class BasesBackuper : IBasesBackuper
    {
        private readonly BasesBackuperArguments _arguments;
        protected BasesBackuper(BasesBackuperArguments arguments)
        {
            _arguments = arguments;
        }

        public void BackupBases()
        {
            // The backup folder is first emptied of filtered entries so that files from an earlier
            // backup don't sit next to the new copy; excluded names such as lock files stay in
            // place.
            _arguments.FileOperator.ClearFolder(
                _arguments.DatabaseBackupPath,
                ShouldFileBeProcessed);

            _arguments.FileOperator.CopyFromOperatedToDirectory(
                _arguments.DatabaseBackupPath,
                ShouldFileBeProcessed);
            _arguments.Logger.Write(BasesBackuperEvents.BasesWereBackuped);
        }


        public void RestoreBasesFromBackup()
        {
            // The current bases are saved before they are cleared, and a failure in either of
            // these two steps is only logged, so the restore still goes ahead.
            CopyCorruptedBases();
            ClearWorkingBases();
            ExceptionHandling.SafeHandleFileBlockedError(
                () =>
                    {
                        _arguments.FileOperator.CopyFromDirectoryToOperated(
                            _arguments.DatabaseBackupPath,
                            ShouldFileBeProcessed);
                        _arguments.UpdatedModulesInstaller.RestoreModulesToProductFolderFromBackup();
                        _arguments.Logger.Write(BasesBackuperEvents.BasesWereRestoredFromBackup);
                    },
                exception =>
                    {
                        _arguments.Logger.WriteException(exception);

                        // The working folder may already be cleared at this point, so the watchdog
                        // is stopped rather than letting the process run on incomplete bases.
                        _arguments.Logger.WriteInformation("Process is stopping because bases rollback cannot be completed");
                        _arguments.WatchdogStopper.Stop();
                    });
        }

        public bool AreBasesModified()
        {
            // Any exception during the comparison is logged and counted as modified, so a failure
            // leans toward reporting a difference.
            return ExceptionHandling.CriticalExceptionSafeHandle(
                () => this.AreBasesModified(
                    _arguments.DatabasePath,
                    _arguments.DatabaseBackupPath,
                    ShouldFileBeProcessed),
                exception =>
                {
                    _arguments.Logger.WriteException(exception);
                    return true;
                });
        }

        protected virtual bool ShouldFileBeProcessedCore(string fileName)
        {
            return true;
        }

        private bool ShouldFileBeProcessed(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            string fileName = Path.GetFileName(filePath);
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            // Lock files are skipped by prefix, ignoring case; the filter also sees directory
            // entries, so a folder with this prefix is skipped too.
            if (fileName.StartsWith("eka_lock_", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return ShouldFileBeProcessedCore(fileName);
        }

        private void CopyCorruptedBases()
        {
            ExceptionHandling.SafeHandleFileBlockedError(
                    () =>
                        {
                            // This clear passes Functions.GetTrue rather than the lock-file filter
                            // that the copy below uses.
                            _arguments.FileOperator.ClearFolder(
                                _arguments.CorruptedBasesPath,
                                Functions.GetTrue<string>);

                            _arguments.FileOperator.CopyFromOperatedToDirectory(
                                _arguments.CorruptedBasesPath,
                                ShouldFileBeProcessed);
                        },
                    exception =>
                        {
                            _arguments.Logger.WriteException(exception);
                        });
        }

        private void ClearWorkingBases()
        {
            ExceptionHandling.SafeHandleFileBlockedError(
                () =>
                    {
                        _arguments.FileOperator.ClearOperatedFolder(ShouldFileBeProcessed);
                    },
                exception =>
                    {
                        _arguments.Logger.WriteException(exception);
                    });
        }

        private bool AreBasesModified(string basesPath1, string basesPath2, Func<string, bool> shouldFileBeProcessed)
        {
            // A missing folder on either side counts as modified; during recursion this also
            // catches a name that is a directory in the first tree but a file in the second.
            if (!Directory.Exists(basesPath1) || !Directory.Exists(basesPath2))
            {
                return true;
            }

            string path1 = basesPath1.NormalizePath();
            string path2 = basesPath2.NormalizePath();

            string[] files1 = GetFilesInDirectory(path1, shouldFileBeProcessed);
            string[] files2 = GetFilesInDirectory(path2, shouldFileBeProcessed);

            // The sorted relative names must match exactly, so an added, removed or renamed entry
            // counts as a modification before any content is read.
            if (!files1.SequenceEqual(files2))
            {
                return true;
            }

            foreach (var file in files1)
            {
                string filePath1 = Path.Combine(path1, file);
                string filePath2 = Path.Combine(path2, file);

                if (Directory.Exists(filePath1))
                {
                    if (AreBasesModified(filePath1, filePath2, shouldFileBeProcessed))
                    {
                        return true;
                    }
                }
                else
                {
                    if (!_arguments.FileOperator.AreFilesEqual(filePath1, filePath2))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static string[] GetFilesInDirectory(string path, Func<string, bool> shouldFileBeProcessed)
        {
            return Directory.GetFileSystemEntries(path)
                .Where(shouldFileBeProcessed)
                .Select(
                    file =>
                        {
                            // Cutting off the root's length leaves a name relative to the folder,
                            // so entries from both trees can be compared and joined back onto
                            // either root.
                            return file.Substring(path.Length);
                        })
                .OrderBy(item => item)
                .ToArray();
        }
    }
}
