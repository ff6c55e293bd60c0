// Stand-in for the maker's framework: special behaviour switched on by files beside the program.
using System;
using System.IO;

namespace Enterprise.Common
{
	public static class SpecialBehaviourFileExistsChecker
	{
		public static bool DoesFileExistInProductBinaryDirectory(string fileName)
		{
			return File.Exists(Path.Combine(AppContext.BaseDirectory, fileName));
		}
	}
}
