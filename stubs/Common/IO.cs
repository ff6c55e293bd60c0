// Stand-in for the maker's framework: file operations and path resolution.
using System.IO;

namespace Enterprise.Common.IO
{
	public static class SyncFileOperations
	{
		public static void MoveFile(string from, string to)
		{
			File.Move(from, to);
		}
	}

	public interface IPathResolver
	{
		string Resolve(string relativePath);
	}

	/// <summary>
	/// Resolves paths under a root folder; a backslash in a relative path becomes the platform's separator.
	/// </summary>
	public sealed class PathResolver : IPathResolver
	{
		public PathResolver(string rootPath)
		{
			_rootPath = rootPath;
		}

		public string Resolve(string relativePath)
		{
			return Path.Combine(_rootPath, relativePath.Replace('\\', Path.DirectorySeparatorChar));
		}

		private readonly string _rootPath;
	}
}
