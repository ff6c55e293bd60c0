/*
 * Tests for the storage-aware bases backuper, each run in a temporary test folder. CreateBackuper
 * wires the backuper over that folder's bases, backup, corrupted and modules_backup subfolders.
 * The tests follow the order the backuper needs: BackupBases first, then AreBasesModified, then
 * RestoreBasesFromBackup. They expect restore to put the backed-up set back and drop files added
 * since. Damaged copies are kept under corrupted. Lock files, STRG_ storage files and the temp
 * subfolder are never backed up, compared or restored. Further tests cover a disabled wrapper, an
 * aggregate of backupers, and a failed restore that stops the watchdog.
 */
using System.IO;
using Enterprise.Common.IO;
using Enterprise.Common.Logging;
using Enterprise.Common.Services;
using Enterprise.Updater.Tasks.UpdaterTransactions;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class BasesBackupTests
	{
		[Fact]
		public void BackupTellsModifiedBasesAndRestoresThemKeepingTheDamagedSet()
		{
			using (var folder = new TestFolder())
			{
				folder.Write(@"bases/av.dat", "good");
				folder.Write(@"bases/sub/black.lst", "list");
				var backuper = CreateBackuper(folder);

				backuper.BackupBases();
				// Right after the backup, the bases match it byte for byte, so nothing counts as
				// modified.
				Assert.False(backuper.AreBasesModified());

				folder.Write(@"bases/av.dat", "damaged");
				folder.Write(@"bases/new.dat", "new");
				// Either change alone is enough; the theory below covers each case separately.
				Assert.True(backuper.AreBasesModified());

				backuper.RestoreBasesFromBackup();

				Assert.Equal("good", folder.Read(@"bases/av.dat"));
				Assert.Equal("list", folder.Read(@"bases/sub/black.lst"));
				// A file that was absent at backup time is removed by the restore, not kept.
				Assert.False(File.Exists(folder[@"bases/new.dat"]));
				// The damaged av.dat is moved to corrupted under the same relative path, so the
				// broken set stays available.
				Assert.Equal("damaged", folder.Read(@"corrupted/av.dat"));
				Assert.False(backuper.AreBasesModified());
			}
		}

		[Fact]
		public void LockAndStorageFilesAreLeftAlone()
		{
			using (var folder = new TestFolder())
			{
				folder.Write("bases/av.dat", "good");
				folder.Write("bases/eka_lock_1", "lock");
				folder.Write("bases/STRG_data", "storage");
				folder.Write("bases/temp/t.dat", "temporary");
				var backuper = CreateBackuper(folder);

				backuper.BackupBases();
				// GetFileSystemEntries lists both files and folders at the top level. It holds
				// only av.dat, so the eka_lock_1 file, the STRG_data file and the whole temp
				// folder were all skipped.
				Assert.Equal(new[] { folder["backup/av.dat"] }, Directory.GetFileSystemEntries(folder["backup"]));

				folder.Write("bases/eka_lock_1", "lock 2");
				folder.Write("bases/STRG_data", "storage 2");
				// Rewriting the lock and storage files is expected not to count as a modification
				// of the bases.
				Assert.False(backuper.AreBasesModified());

				folder.Write("bases/av.dat", "damaged");
				backuper.RestoreBasesFromBackup();
				Assert.Equal("good", folder.Read("bases/av.dat"));
				Assert.Equal("lock 2", folder.Read("bases/eka_lock_1"));
				// The restore leaves the lock and storage files with their current contents
				// instead of older copies.
				Assert.Equal("storage 2", folder.Read("bases/STRG_data"));
			}
		}

		[Theory]
		[InlineData("no backup", true)]
		[InlineData("new file", true)]
		[InlineData("changed file in a subfolder", true)]
		[InlineData("same content rewritten", false)]
		public void WhatCountsAsModified(string change, bool expected)
		{
			using (var folder = new TestFolder())
			{
				folder.Write("bases/av.dat", "good");
				folder.Write("bases/sub/black.lst", "list");
				var backuper = CreateBackuper(folder);
				backuper.BackupBases();

				switch (change)
				{
					// Once the backup folder is deleted there is nothing to compare against, so
					// the bases must count as modified.
					case "no backup": Directory.Delete(folder["backup"], true); break;
					case "new file": folder.Write("bases/new.dat", ""); break;
					// "lisT" has the same length as "list" and differs only in one letter's case,
					// so only a content comparison can notice it.
					case "changed file in a subfolder": folder.Write("bases/sub/black.lst", "lisT"); break;
					// Writing the same bytes again is expected not to count, so a fresh write
					// alone is not a modification.
					default: folder.Write("bases/av.dat", "good"); break;
				}

				Assert.Equal(expected, backuper.AreBasesModified());
			}
		}

		[Fact]
		public void DisabledBackuperDoesNothingAndTheAggregatedOneAsksEach()
		{
			using (var folder = new TestFolder())
			{
				folder.Write("bases/av.dat", "good");
				var disabled = new BasesBackuperDisablerWrapper(CreateBackuper(folder));
				// Passing true disables the wrapped backuper. Backup then creates no backup
				// folder, and the modified check answers false.
				disabled.DisableSmokeTester(true);

				disabled.BackupBases();
				Assert.False(Directory.Exists(folder["backup"]));
				Assert.False(disabled.AreBasesModified());

				// The aggregate is expected to report a modification when its enabled member finds
				// one, even though the disabled member answers false.
				var aggregated = new AggregatedBasesBackuper(new IBasesBackuper[] { disabled, CreateBackuper(folder) });
				aggregated.BackupBases();
				Assert.False(aggregated.AreBasesModified());
				folder.Write("bases/av.dat", "damaged");
				Assert.True(aggregated.AreBasesModified());
				aggregated.RestoreBasesFromBackup();
				Assert.Equal("good", folder.Read("bases/av.dat"));
			}
		}

		[Fact]
		public void FailedRestoreStopsTheWatchdog()
		{
			using (var folder = new TestFolder())
			{
				var log = new StringWriter();
				folder.Write("bases/av.dat", "good");
				var backuper = CreateBackuper(folder, new LoggingWatchdogStopper(new TextWriterLogger(log, "watchdog")));
				backuper.BackupBases();
				// A folder that the clearing leaves where the file should be restored.
				File.Delete(folder["bases/av.dat"]);
				Directory.CreateDirectory(folder["bases/av.dat"]);

				// The restore cannot put av.dat where a folder now stands. The test expects the
				// watchdog's Stop to be called, which LoggingWatchdogStopper writes to the log as
				// "the service stops".
				backuper.RestoreBasesFromBackup();

				Assert.Contains("the service stops", log.ToString());
			}
		}

		/// <summary>
		/// The watchdog defaults to null, so the other tests run with none. The bases file operator
		/// works on "bases" relative to the test root. The modules installer gets its own file
		/// operator over the root itself, and reads its modules list from the bases folder.
		/// </summary>
		internal static StorageAwareBasesBackuper CreateBackuper(TestFolder folder, IStoppable watchdog = null)
		{
			var logger = new TextWriterLogger<BasesBackuperEvents>(TextWriter.Null, "backup");
			var fileOperator = new FileOperator(new PathResolver(folder.Root), logger, "bases");
			var modulesInstaller = new UpdatedModulesInstaller(logger, folder.Root, folder["bases"], folder["modules_backup"],
				new UpdatingModulesProvider(new Common.XmlSerialization.XmlSerializerProvider(), folder["bases"]), new FileOperator(new PathResolver(folder.Root), logger, "."));
			return new StorageAwareBasesBackuper(new BasesBackuperArguments(fileOperator, folder["bases"], folder["backup"], folder["corrupted"], watchdog, logger, modulesInstaller));
		}
	}
}
