/*
 * Tests the bases transaction manager. BeginTransaction backs up the bases folder,
 * CommitTransaction closes the transaction, and RollbackUncompletedTransaction restores the
 * backup, keeps changed bases in "corrupted" and runs rollback actions. CreateManager uses the
 * backuper from BasesBackupTests and a rollback controller that logs "Reloading engine scanner",
 * so the log shows whether rollback actions ran. Status and the in-progress flag are read through
 * a second XmlConfigurationManager over the same "config" folder.
 */
using System;
using System.IO;
using Enterprise.Common.Logging;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Updater.Tasks.UpdaterTransactions;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class TransactionManagerTests
	{
		[Fact]
		public void BeginTwiceThrowsBeforeTheGoodBackupIsOverwritten()
		{
			using (var folder = new TestFolder())
			{
				var manager = CreateManager(folder, out _);
				folder.Write("bases/av.dat", "good");
				manager.BeginTransaction();
				folder.Write("bases/av.dat", "unfinished");

				// The second Begin throws before backing up again, so the backup still holds
				// "good" rather than "unfinished".
				Assert.Throws<InvalidOperationException>(() => manager.BeginTransaction());

				Assert.Equal("good", folder.Read("backup/av.dat"));
			}
		}

		[Fact]
		public void CommitWithoutBeginThrowsAndRollbackWithoutBeginDoesNothing()
		{
			using (var folder = new TestFolder())
			{
				var manager = CreateManager(folder, out var log);
				folder.Write("bases/av.dat", "current");

				// Commit needs an open transaction. Rollback without one returns without restoring
				// or logging anything.
				Assert.Throws<InvalidOperationException>(() => manager.CommitTransaction());
				manager.RollbackUncompletedTransaction(UpdateResultCode.InvalidBases);

				Assert.Equal("current", folder.Read("bases/av.dat"));
				Assert.Equal(string.Empty, log.ToString());
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RollbackRestoresAndRunsTheRollbackActionsOnlyWhenTheBasesDiffer(bool basesChanged)
		{
			using (var folder = new TestFolder())
			{
				var manager = CreateManager(folder, out var log);
				var configuration = new XmlConfigurationManager(folder["config"]);
				folder.Write("bases/av.dat", "good");
				manager.BeginTransaction();
				// Only the changed case leaves the bases different from the backup.
				if (basesChanged)
					folder.Write("bases/av.dat", "damaged");

				manager.RollbackUncompletedTransaction(UpdateResultCode.InvalidBases);

				Assert.Equal("good", folder.Read("bases/av.dat"));
				// Changed bases are kept in "corrupted" and the engine reload runs only then;
				// identical bases skip both.
				Assert.Equal(basesChanged, File.Exists(folder["corrupted/av.dat"]));
				Assert.Equal(basesChanged, log.ToString().Contains("Reloading engine scanner"));
				// Either way, rollback stores Failure with the given code and clears the
				// in-progress flag.
				Assert.Equal(LastUpdateState.Failure, configuration.Load<IUpdateStatus>().Status);
				Assert.Equal(UpdateResultCode.InvalidBases, configuration.Load<IUpdateStatus>().ResultCode);
				Assert.False(configuration.Load<IUpdaterTransactionSubset>().UpdateTransactionIsInProgress);
			}
		}

		[Fact]
		public void BackupInputOutputErrorIsStoredAndRethrownWithoutOpeningTheTransaction()
		{
			using (var folder = new TestFolder())
			{
				var manager = CreateManager(folder, out _);
				folder.Write("bases/av.dat", "good");
				// A file where the backup folder should be makes the backup fail.
				folder.Write("backup", "in the way");

				// The IOException reaches the caller only after the manager has stored
				// LightBasesUpdateStoragePermissionProblem and Failure. The flag stays false
				// because the transaction never opened.
				Assert.ThrowsAny<IOException>(() => manager.BeginTransaction());

				var configuration = new XmlConfigurationManager(folder["config"]);
				Assert.Equal(UpdateResultCode.LightBasesUpdateStoragePermissionProblem, configuration.Load<IUpdateStatus>().ResultCode);
				Assert.Equal(LastUpdateState.Failure, configuration.Load<IUpdateStatus>().Status);
				Assert.False(configuration.Load<IUpdaterTransactionSubset>().UpdateTransactionIsInProgress);
			}
		}

		private static UpdaterTransactionManager<UpdaterTransactionSubset, UpdateStatusSubset> CreateManager(TestFolder folder, out StringWriter log)
		{
			log = new StringWriter();
			// The log receives output only from this reload controller, which is what the rollback
			// tests match on.
			var rollbackActions = new AggregatedRollbackActionsPerformer(new IRollbackActionsPerformer[]
				{
					new AggregatedProcessReloaderOnRollback(new IProcessServiceInstanceController[] { new LoggingProcessServiceInstanceController("scanner", new TextWriterLogger(log, "engine")) })
				});
			return new UpdaterTransactionManager<UpdaterTransactionSubset, UpdateStatusSubset>(BasesBackupTests.CreateBackuper(folder), rollbackActions,
				new XmlConfigurationManager(folder["config"]), new TextWriterLogger<UpdaterTransactionManagerEvents>(TextWriter.Null, "transaction"));
		}
	}
}
