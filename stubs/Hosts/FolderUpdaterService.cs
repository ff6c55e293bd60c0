// Stand-in for the updater host that downloads bases: it takes them from a local source folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Enterprise.Common.Logging;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.UpdaterFacade.UpdaterServices
{
	/// <summary>
	/// Update copies each file of the source folder that differs from the bases folder's copy.
	/// </summary>
	public sealed class FolderUpdaterService : IUpdaterService
	{
		public FolderUpdaterService(string sourceFolder, string basesFolder, IComponentLogger logger)
		{
			_sourceFolder = sourceFolder;
			_basesFolder = basesFolder;
			_logger = logger;
		}

		public UpdateResult Update(Action<int> progress)
		{
			_isCancelRequested = false;
			_lastCopiedFiles = new List<string>();
			var sourceFiles = Directory.GetFiles(_sourceFolder).OrderBy(file => file, StringComparer.Ordinal).ToArray();

			for (var index = 0; index < sourceFiles.Length; index++)
			{
				if (_isCancelRequested)
					return UpdateResult.Create(UpdateResultCode.Canceled);

				var fileName = Path.GetFileName(sourceFiles[index]);
				var basesFile = Path.Combine(_basesFolder, fileName);
				if (!File.Exists(basesFile) || !File.ReadAllBytes(basesFile).SequenceEqual(File.ReadAllBytes(sourceFiles[index])))
				{
					Directory.CreateDirectory(_basesFolder);
					File.Copy(sourceFiles[index], basesFile, true);
					_lastCopiedFiles.Add(fileName);
				}

				progress((index + 1) * 100 / sourceFiles.Length);
			}

			if (_lastCopiedFiles.Count == 0)
				return UpdateResult.Create(UpdateResultCode.UpToDate);

			var requestedActions = _lastCopiedFiles.Contains("UpdatingModules.xml") ? new[] { "restart_service" } : new string[0];
			return new UpdateResult(UpdateResultCode.Success, requestedActions, "Copied: " + string.Join(", ", _lastCopiedFiles));
		}

		public void CancelUpdate()
		{
			_isCancelRequested = true;
		}

		public void SendStatistics(bool isUpdateSucceeded)
		{
			_logger.WriteInformation("Update statistics: succeeded = " + isUpdateSucceeded);
		}

		/// <summary>
		/// Extracts into the bases folder the .zip archives that the last Update brought.
		/// </summary>
		public void UnpackUpdate()
		{
			foreach (var archive in _lastCopiedFiles.Where(file => file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)))
				ZipFile.ExtractToDirectory(Path.Combine(_basesFolder, archive), _basesFolder, true);
		}

		private readonly string _sourceFolder;
		private readonly string _basesFolder;
		private readonly IComponentLogger _logger;
		private volatile bool _isCancelRequested;
		private List<string> _lastCopiedFiles = new List<string>();
	}
}
