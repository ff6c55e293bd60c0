// Stand-in for the bases on disk: their status is read from an index file in the bases folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Enterprise.Common.Licensing
{
	/// <summary>
	/// Reads index.txt, one "key: value" a line: "issued: " the issue date in UTC (ISO 8601),
	/// "file: " a bases file, "blacklist: " a black-list file. The bases are consistent when the
	/// index reads and each file it names is there.
	/// </summary>
	public sealed class IndexFileBasesStatus : IBasesStatus
	{
		private const string IndexFileName = "index.txt";

		public IndexFileBasesStatus(string basesFolder)
		{
			_basesFolder = basesFolder;
		}

		public bool AreBasesConsistent()
		{
			return ExceptionHandling.CriticalExceptionSafeHandle(
				() =>
				{
					GetIssueDate();
					return ReadEntries().Where(entry => entry.Key != "issued").All(entry => File.Exists(Path.Combine(_basesFolder, entry.Value)));
				},
				exception => false);
		}

		public DateTime GetIssueDate()
		{
			var issued = ReadEntries().Single(entry => entry.Key == "issued").Value;
			return DateTime.Parse(issued, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		}

		public IEnumerable<string> GetBlackListFileNames()
		{
			return ReadEntries().Where(entry => entry.Key == "blacklist").Select(entry => entry.Value).ToArray();
		}

		private KeyValuePair<string, string>[] ReadEntries()
		{
			return File.ReadAllLines(Path.Combine(_basesFolder, IndexFileName))
				.Where(line => line.Trim().Length > 0)
				.Select(line => line.Split(new[] { ':' }, 2))
				.Select(parts => new KeyValuePair<string, string>(parts[0].Trim(), parts[1].Trim()))
				.ToArray();
		}

		private readonly string _basesFolder;
	}
}
