/*
 * Contract for copying and clearing files between a directory and an operated folder, with a
 * per-file predicate choosing which files are processed. It also compares files and deletes a file
 * that a process may hold locked.
 */
using System;

namespace Enterprise.Updater.Tasks.Interfaces
{
    public interface IFileOperator
    {
        void CopyFromDirectoryToOperated(string source, Func<string, bool> shouldFileBeProcessed);
        void CopyFromOperatedToDirectory(string destination, Func<string, bool> shouldFileBeProcessed);
        void ClearOperatedFolder(Func<string, bool> shouldFileBeProcessed);
        void ClearFolder(string path, Func<string, bool> shouldFileBeProcessed);
        bool AreFilesEqual(string sourceFile, string destinationFile);
        void DeleteFilePossiblyLockedByProcess(string relativeFilePath);
    }
}
