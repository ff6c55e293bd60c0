using System.IO;
using Enterprise.Common.IO;
using Enterprise.Common.Logging;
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
				Assert.False(backuper.AreBasesModified());

				folder.Write(@"bases/av.dat", "damaged");
				folder.Write(@"bases/new.dat", "new");
				Assert.True(backuper.AreBasesModified());

				backuper.RestoreBasesFromBackup();

				Assert.Equal("good", folder.Read(@"bases/av.dat"));
				Assert.Equal("list", folder.Read(@"bases/sub/black.lst"));
				Assert.False(File.Exists(folder[@"bases/new.dat"]));
				Assert.Equal("damaged", folder.Read(@"corrupted/av.dat"));
				Assert.False(backuper.AreBasesModified());
			}
		}

		internal static StorageAwareBasesBackuper CreateBackuper(TestFolder folder, Common.Services.IStoppable watchdog = null)
		{
			var logger = new TextWriterLogger<BasesBackuperEvents>(TextWriter.Null, "backup");
			var fileOperator = new FileOperator(new PathResolver(folder.Root), logger, "bases");
			var modulesInstaller = new UpdatedModulesInstaller(logger, folder.Root, folder["bases"], folder["modules_backup"],
				new UpdatingModulesProvider(new Common.XmlSerialization.XmlSerializerProvider(), folder["bases"]), new FileOperator(new PathResolver(folder.Root), logger, "."));
			return new StorageAwareBasesBackuper(new BasesBackuperArguments(fileOperator, folder["bases"], folder["backup"], folder["corrupted"], watchdog, logger, modulesInstaller));
		}
	}
}
