// Stand-in for the maker's framework: path helpers.
using System;
using System.IO;

namespace Enterprise.Common.Helpers
{
	public static class PathHelper
	{
		public static void EnsureDirectoryExists(string path)
		{
			Directory.CreateDirectory(path);
		}

		/// <summary>
		/// A new unique path in the directory whose file name starts with the prefix.
		/// </summary>
		public static string GenerateTempFilePath(string prefix, string directory)
		{
			return Path.Combine(directory, prefix + Guid.NewGuid().ToString("N"));
		}

		/// <summary>
		/// The full path, ending with a directory separator.
		/// </summary>
		public static string NormalizePath(this string path)
		{
			var fullPath = Path.GetFullPath(path);
			return Path.EndsInDirectorySeparator(fullPath) ? fullPath : fullPath + Path.DirectorySeparatorChar;
		}
	}
}
