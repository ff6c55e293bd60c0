/*
 * Copies and clears files in a directory set at construction, called the operated directory, and
 * in arbitrary paths. Files are removed by moving them into a private temp directory, never by
 * deleting them in place. Leftovers in that temp directory with the same name stem are deleted
 * first where possible. Copying and clearing walk subdirectories recursively and accept a
 * predicate that selects which entries are handled. Before a file is copied over, any existing
 * destination file is moved away by the same mechanism.
 */
using System;
using System.IO;
using System.Linq;
using Enterprise.Common;
using Enterprise.Common.Collections;
using Enterprise.Common.Helpers;
using Enterprise.Common.IO;
using Enterprise.Common.Logging;
using Enterprise.Common.Utilities;
using Enterprise.Updater.Tasks.Interfaces;

namespace Enterprise.Updater.Tasks
{
	public sealed class FileOperator : IFileOperator
	{
		public FileOperator(IPathResolver pathResolver, ISupportInformationLogger supportInformationLogger, string relativeOperatedPath)
		{
			_supportInformationLogger = supportInformationLogger;
			// All files removed through this instance are moved here.
			_tempDirectory = pathResolver.Resolve(@"temp\fileop");
			_operatedDirectory = pathResolver.Resolve(relativeOperatedPath);
		}

		public void CopyFromDirectoryToOperated(string source, Func<string, bool> shouldFileBeProcessed)
		{
			CopyDirectoryInternal(source, _operatedDirectory, shouldFileBeProcessed);
		}

		public void CopyFromOperatedToDirectory(string destination, Func<string, bool> shouldFileBeProcessed)
		{ 
			CopyDirectoryInternal(_operatedDirectory, destination, shouldFileBeProcessed);
		}

		public void ClearOperatedFolder(Func<string, bool> shouldFileBeProcessed)
		{
			ClearFolderWithFilesPossiblyLockedByProcess(_operatedDirectory, shouldFileBeProcessed);
		}

		public void ClearFolder(string path, Func<string, bool> shouldFileBeProcessed)
		{
			ClearFolderWithFilesPossiblyLockedByProcess(path, shouldFileBeProcessed);
		}

		/// <summary>
		/// Returns false when either file is missing, their lengths differ, a byte differs or an
		/// IOException occurs. Other exceptions propagate. Comparison is byte by byte up to the
		/// shared length.
		/// </summary>
		public bool AreFilesEqual(string file1, string file2)
		{
			try
			{
				var info1 = new FileInfo(file1);
				var info2 = new FileInfo(file2);

				if (!info1.Exists || !info2.Exists)
					return false;

				var fileLen1 = info1.Length;
				var fileLen2 = info2.Length;

				if (fileLen1 != fileLen2)
					return false;

				using (var fileStream1 = new FileStream(file1, FileMode.Open, FileAccess.Read))
				using (var fileStream2 = new FileStream(file2, FileMode.Open, FileAccess.Read))
				{
					for (var i = 0; i < fileLen1; ++i)
					{
						if (fileStream1.ReadByte() != fileStream2.ReadByte())
							return false;
					}
				}

				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// Delete file that possibly is locked by backgroud process.
		/// </summary>
		/// <param name="relativeFilePath">Path to file relative to operated path.</param>
		public void DeleteFilePossiblyLockedByProcess(string relativeFilePath)
		{
			var absoluteFilePath = Path.Combine(_operatedDirectory, relativeFilePath);
			DeleteFilePossiblyLockedByProcessByAbsolutePath(absoluteFilePath);
		}

		private void DeleteFilePossiblyLockedByProcessByAbsolutePath(string absoluteFilePath)
		{
			PathHelper.EnsureDirectoryExists(_tempDirectory);

			// The temp name starts with the file's name stem and a dot. Stale temp files matching
			// the generated name's stem are cleared before the move.
			var tempPath = PathHelper.GenerateTempFilePath(Path.GetFileNameWithoutExtension(absoluteFilePath) + ".", _tempDirectory);
			TryDeleteTempFilesByMaskSafely(tempPath);

			SyncFileOperations.MoveFile(absoluteFilePath, tempPath);
		}

		private void TryDeleteTempFilesByMaskSafely(string fileName)
		{
			// A file that cannot be deleted because it is blocked is logged and left in place; the
			// other matches are still deleted.
			Directory.GetFiles(_tempDirectory, Path.GetFileNameWithoutExtension(fileName) + "*").ForEach(file =>
				ExceptionHandling.SafeHandleFileBlockedError(() => File.Delete(file),
					exception => _supportInformationLogger.Log(exception.ToString())));
		}

		private void ClearFolderWithFilesPossiblyLockedByProcess(string path, Func<string, bool> shouldFileBeProcessed)
		{
			if (!Directory.Exists(path))
				return;

			foreach (var filePath in Directory.GetFiles(path).Where(shouldFileBeProcessed))
			{
				var attributes = File.GetAttributes(filePath);
				// Setting Archive replaces all existing attributes, which removes the read-only
				// flag before the file is moved.
				if ((attributes & FileAttributes.ReadOnly) != 0)
					File.SetAttributes(filePath, FileAttributes.Archive);

				DeleteFilePossiblyLockedByProcessByAbsolutePath(filePath);
			}

			// Subdirectories are always entered, since the predicate is applied only to files, and
			// the emptied directories themselves are kept.
			foreach (var directoryName in Directory.GetDirectories(path))
				ClearFolderWithFilesPossiblyLockedByProcess(directoryName, shouldFileBeProcessed);
		}

		private void CopyDirectoryInternal(string source, string destination, Func<string, bool> shouldFileBeProcessed)
		{
			if (!Directory.Exists(source))
				return;

			// The file name is appended below by plain concatenation, so the path separator has to
			// come from this normalized destination.
			destination = PathHelper.NormalizePath(destination);

			PathHelper.EnsureDirectoryExists(destination);

			// Here the predicate is applied to directories as well as files, so a rejected
			// directory is not copied at all.
			var filesToCopy = Directory.GetFileSystemEntries(source).Where(shouldFileBeProcessed);
			foreach (var file in filesToCopy)
			{
				var destinationPath = destination + Path.GetFileName(file);
				if (Directory.Exists(file))
					CopyDirectoryInternal(file, destinationPath, shouldFileBeProcessed);
				else
				{
					// An existing target is moved into temp first; the copy with overwrite then
					// writes the new file to that path.
					if (File.Exists(destinationPath))
						DeleteFilePossiblyLockedByProcessByAbsolutePath(destinationPath);

					File.Copy(file, destinationPath, true);
				}
			}
		}

		private readonly string _tempDirectory;
		private readonly ISupportInformationLogger _supportInformationLogger;
		private readonly string _operatedDirectory;
	}
}
