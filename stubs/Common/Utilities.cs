// Stand-in for the maker's framework: disposable helpers.
using System;
using System.IO;

namespace Enterprise.Common.Utilities
{
	/// <summary>
	/// Owns a folder and deletes it with its content on Dispose.
	/// </summary>
	public class TemporaryDirectory : IDisposable
	{
		public TemporaryDirectory(string path)
		{
			_path = path;
			Directory.CreateDirectory(path);
		}

		public void Dispose()
		{
			if (Directory.Exists(_path))
				Directory.Delete(_path, true);
		}

		private readonly string _path;
	}

	public static class DisposableExtensions
	{
		public static void DisposeIfDisposable(this object value)
		{
			(value as IDisposable)?.Dispose();
		}
	}
}
