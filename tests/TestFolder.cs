/*
 * Gives each test its own directory under the temp path, named by a new GUID, so tests do not see
 * one another's files. The indexer maps relative paths under Root, Write creates missing parent
 * folders before writing, and Dispose deletes the whole tree recursively.
 */
using System;
using System.IO;

namespace Enterprise.Updater.Tasks.Tests
{
	/// <summary>
	/// A new folder under the system's temp folder, deleted on Dispose.
	/// </summary>
	internal sealed class TestFolder : IDisposable
	{
		public TestFolder()
		{
			Root = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
		}

		public string Root { get; }

		public string this[string relativePath] => Path.Combine(Root, relativePath);

		public string Write(string relativePath, string content)
		{
			var path = this[relativePath];
			// Creating the parent first lets tests write nested paths such as
			// "product/bases/mod.dll" into a fresh folder.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			return path;
		}

		public string Read(string relativePath)
		{
			return File.ReadAllText(this[relativePath]);
		}

		public void Dispose()
		{
			Directory.Delete(Root, true);
		}
	}
}
