/*
 * Runs end-to-end tests of the transactional update path assembled by UpdateHarness. The
 * controller copies bases from "source" into "bases" inside a transaction, runs the smoke testers,
 * then commits or rolls back and stores the result in the update status. Each test writes a source
 * set with WriteSource, runs the controller or updater, and inspects the bases, backup and
 * corrupted folders, the shared log and the stored status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Enterprise.Common.Scheduling;
using Enterprise.Common.Services.ServiceProcessManagement;
using Enterprise.Configuration.Subsets.Diagnostics;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Scheduling;
using Exchange.Scanning.Antispam.Interfaces;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class TransactionalUpdateTests
	{
		[Fact]
		public void UpdateDownloadsUnpacksTestsCommitsAndStoresTheBasesStatus()
		{
			using (var harness = new UpdateHarness())
			{
				harness.WriteSource(10, "v1");
				// The zip in the source folder is expected to be unpacked into bases as
				// packed.dat.
				using (var zip = ZipFile.Open(harness.Folder["source/pack.zip"], ZipArchiveMode.Create))
				using (var writer = new StreamWriter(zip.CreateEntry("packed.dat").Open()))
					writer.Write("packed");
				var progress = new List<int>();
				// The handler reads the percentage from the updater rather than the event
				// argument. Four reports give 25, 50, 75 and 100.
				harness.Controller.UpdateProgressReported += _ => progress.Add(((ProgressInfo)harness.Updater.ReportProgress()).PercentsComplete);

				Assert.Equal(UpdateResultCode.Success, harness.Controller.Update());

				Assert.Equal(new[] { 25, 50, 75, 100 }, progress);
				Assert.Equal("v1", harness.Folder.Read("bases/av.dat"));
				Assert.Equal("packed", harness.Folder.Read("bases/packed.dat"));
				var status = harness.Status;
				Assert.Equal(LastUpdateState.Successful, status.Status);
				Assert.Equal(UpdateResultCode.Success, status.ResultCode);
				Assert.True(status.IsConsistent);
				Assert.Equal(new DateTime(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc), status.IssueDate);
				Assert.Equal(new[] { "black.lst" }, status.BlackListFileNames);
				Assert.False(harness.Configuration.Load<IUpdaterTransactionSubset>().UpdateTransactionIsInProgress);

				// A second run over the same source finds nothing newer and returns UpToDate.
				Assert.Equal(UpdateResultCode.UpToDate, harness.Controller.Update());
			}
		}

		[Fact]
		public void FailedSmokeTestRestoresTheBasesKeepsTheDamagedSetAndStoresInvalidBases()
		{
			using (var harness = new UpdateHarness())
			{
				harness.WriteSource(10, "v1");
				harness.Controller.Update();
				// The second set has a later issue day and lists missing.dat without writing it,
				// so the smoke test fails.
				harness.WriteSource(12, "v2", "missing.dat");

				Assert.Equal(UpdateResultCode.InvalidBases, harness.Controller.Update());

				// The bases return to v1, the failed set is kept in "corrupted", and the stored
				// issue date remains the first set's.
				Assert.Equal("v1", harness.Folder.Read("bases/av.dat"));
				Assert.Equal("v2", harness.Folder.Read("corrupted/av.dat"));
				var status = harness.Status;
				Assert.Equal(LastUpdateState.Failure, status.Status);
				Assert.Equal(UpdateResultCode.InvalidBases, status.ResultCode);
				Assert.Equal(new DateTime(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc), status.IssueDate);
				// One reload for each update, and one more by the rollback.
				Assert.Equal(3, Regex.Matches(harness.Log.ToString(), "Reloading engine scanner").Count);
				Assert.False(harness.Configuration.Load<IUpdaterTransactionSubset>().UpdateTransactionIsInProgress);
			}
		}

		[Fact]
		public void FailedRollbackRaisesRollbackFailedExceptionAndMarksTheBasesCorrupted()
		{
			// This engine throws on every reload, so the rollback's reload action fails too.
			using (var harness = new UpdateHarness(engine: new FailingEngine()))
			{
				harness.WriteSource(10, "v1");

				Assert.Throws<RollbackFailedException>(() => harness.Controller.Update());

				Assert.Contains("Licensing: bases are Corrupted", harness.Log.ToString());
			}
		}

		[Fact]
		public void RefusedLicenceStartsNoTransactionStoresTheRestrictionAndClearsTheCrashFlag()
		{
			using (var harness = new UpdateHarness())
			{
				harness.WriteSource(10, "v1");
				// The crash flag is set beforehand; the refused run is expected to clear it.
				harness.Configuration.Save(new ProcessCrashSubset { IsProcessCrashed = true });

				// The harness licensing refuses updates, so nothing is copied and no backup folder
				// is made.
				harness.Updater.Execute(TaskStartReason.Scheduled);

				Assert.False(File.Exists(harness.Folder["bases/av.dat"]));
				Assert.False(Directory.Exists(harness.Folder["backup"]));
				Assert.Equal(UpdateResultCode.ErrorWhenUpdateBasesFailedDueToLicenseRestriction, harness.Status.ResultCode);
				Assert.Equal(LastUpdateState.Failure, harness.Status.Status);
				Assert.False(harness.Configuration.Load<IProcessCrashSubset>().IsProcessCrashed);
			}
		}

		[Fact]
		public void AbortCancelsTheRunningUpdateAndRollsItBack()
		{
			using (var harness = new UpdateHarness())
			{
				harness.WriteSource(10, "v1");
				// Aborting from the first progress report cancels the run, and rollback leaves the
				// initially empty bases without av.dat.
				harness.Controller.UpdateProgressReported += _ => harness.Updater.TryAbort();

				Assert.Equal(UpdateResultCode.Canceled, harness.Controller.Update());

				Assert.False(File.Exists(harness.Folder["bases/av.dat"]));
				Assert.Equal(LastUpdateState.Failure, harness.Status.Status);
				Assert.Equal(UpdateResultCode.Canceled, harness.Status.ResultCode);
			}
		}

		[Theory]
		[InlineData("broken archive", UpdateResultCode.InternalError)]
		[InlineData("antispam engine error", UpdateResultCode.AntispamBaseCompilationFailed)]
		public void RollbackStoresTheResultCodeOfTheFailure(string failure, UpdateResultCode expectedCode)
		{
			// The compiler throws KasException and is used only in the antispam case.
			var compiler = new AntispamEventsTests.Compiler { Failure = new KasException("bad bases") };
			using (var harness = failure == "broken archive"
				? new UpdateHarness()
				: new UpdateHarness(_ => new AntispamUpdaterEventsHandler(new AntispamUpdaterEventsHandlerParameters("bases", compiler, new AntispamEventsTests.ArtifactsChecker()))))
			{
				harness.WriteSource(10, "v1");
				// pack.zip is replaced by a file that is not an archive. The default handler
				// reports InternalError, and the antispam handler AntispamBaseCompilationFailed;
				// in both cases the bases are rolled back.
				harness.Folder.Write("source/pack.zip", "not an archive");

				Assert.Equal(expectedCode, harness.Controller.Update());
				Assert.Equal(expectedCode, harness.Status.ResultCode);
				Assert.False(File.Exists(harness.Folder["bases/av.dat"]));
			}
		}

		private sealed class FailingEngine : IProcessServiceInstanceController
		{
			public void Reload(bool waitUntilCompleted)
			{
				throw new InvalidOperationException("The engine does not start");
			}
		}
	}
}
