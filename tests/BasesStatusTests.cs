/*
 * Tests for keeping and showing the bases status. A BasesStatusUpdater reads an index file in the
 * bases folder and stores the result through an XML configuration manager. BasesIssueDateProvider
 * formats the stored issue date in a given time zone, and falls back to a fixed corrupted-bases
 * text. PersistedBasesStatusUpdater maps update result codes to the stored last-update state.
 * UpdaterException refuses result codes that mean success. CreateIssueDateProvider builds the date
 * provider for a named zone with invariant culture.
 */
using System;
using System.Globalization;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Licensing;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Updater.Tasks.Interfaces;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class BasesStatusTests
	{
		[Fact]
		public void RefreshStoresTheBasesOnDiskAndSavesOnlyWhenSomethingChanged()
		{
			using (var folder = new TestFolder())
			{
				// The index names an issue date in UTC, one bases file and one black-list file.
				// The bases read as consistent while both named files exist.
				folder.Write("bases/index.txt", "issued: 2026-12-10T08:00:00Z\nfile: av.dat\nblacklist: black.lst\n");
				folder.Write("bases/av.dat", "av");
				folder.Write("bases/black.lst", "black");
				var configuration = new XmlConfigurationManager(folder["config"]);
				var updater = new BasesStatusUpdater<UpdateStatusSubset>(configuration, new TextWriterLogger(TextWriter.Null, "status"),
					new IndexFileBasesStatus(folder["bases"]), new ReadWriteGuard(), new XmlObjectCreator());
				var issueDate = new DateTime(2026, 12, 10, 8, 0, 0, DateTimeKind.Utc);

				updater.UpdateBasesStatus();
				var status = configuration.Load<IUpdateStatus>();
				// The stored status should show consistent bases, the issue date parsed as UTC
				// 08:00, and the single black-list name.
				Assert.True(status.IsConsistent);
				Assert.Equal(issueDate, status.IssueDate);
				Assert.Equal(new[] { "black.lst" }, status.BlackListFileNames);

				var stored = folder["config/UpdateStatusSubset.xml"];
				// The stored file's write time is pushed back to 2000. A refresh that finds
				// nothing changed must not save, so the year stays 2000.
				File.SetLastWriteTimeUtc(stored, new DateTime(2000, 1, 1));
				updater.UpdateBasesStatus();
				Assert.Equal(2000, File.GetLastWriteTimeUtc(stored).Year);

				// Deleting a file the index names makes the bases inconsistent. The index still
				// parses, so the issue date and black-list stay as before.
				File.Delete(folder["bases/av.dat"]);
				updater.UpdateBasesStatus();
				status = configuration.Load<IUpdateStatus>();
				Assert.False(status.IsConsistent);
				Assert.Equal(issueDate, status.IssueDate);
				Assert.Equal(new[] { "black.lst" }, status.BlackListFileNames);
			}
		}

		/// <summary>
		/// The same instant, 08:00 UTC on the 1st, is shown with the offset in force on that day.
		/// Berlin gives +2 in July (10:00) and +1 in December (09:00). New York in December gives
		/// -5 (03:00). The invariant "g" format yields month/day/year and 24-hour time.
		/// </summary>
		[Theory]
		[InlineData("Europe/Berlin", 7, "07/01/2026 10:00 (UTC+02:00)")]
		[InlineData("Europe/Berlin", 12, "12/01/2026 09:00 (UTC+01:00)")]
		[InlineData("America/New_York", 12, "12/01/2026 03:00 (UTC-05:00)")]
		public void IssueDateIsShownInLocalTimeWithTheOffsetOfItsDay(string timeZone, int month, string expected)
		{
			var status = new UpdateStatusSubset { IssueDate = new DateTime(2026, month, 1, 8, 0, 0, DateTimeKind.Utc) };

			Assert.Equal(expected, CreateIssueDateProvider(() => status, TextWriter.Null, timeZone).GetFormattedBasesIssueDate());
		}

		[Theory]
		[InlineData("missing date")]
		[InlineData("status can't be read")]
		[InlineData("no status")]
		public void IssueDateFallsBackToTheCorruptedDateText(string fault)
		{
			var log = new StringWriter();
			Func<IUpdateStatus> getStatus = () =>
				fault == "missing date" ? new UpdateStatusSubset() : fault == "no status" ? null : throw new IOException("unreadable");

			Assert.Equal("Bases are corrupted: their issue date is unknown", CreateIssueDateProvider(getStatus, log, "Europe/Berlin").GetFormattedBasesIssueDate());
			// Only the null and the unreadable status are expected to log "error retrieving issue
			// date"; a missing date alone is not logged.
			Assert.Equal(fault != "missing date", log.ToString().Contains("error retrieving issue date"));
		}

		[Theory]
		[InlineData(UpdateResultCode.Success, LastUpdateState.Successful)]
		[InlineData(UpdateResultCode.UpToDate, LastUpdateState.Successful)]
		[InlineData(UpdateResultCode.UpdateKavForLinux, LastUpdateState.Successful)]
		[InlineData(UpdateResultCode.ErrorLicenseLimitReached, LastUpdateState.LicenseLimitReached)]
		[InlineData(UpdateResultCode.InvalidBases, LastUpdateState.Failure)]
		public void ResultCodesMapToStoredStates(UpdateResultCode resultCode, LastUpdateState expected)
		{
			using (var folder = new TestFolder())
			{
				var configuration = new XmlConfigurationManager(folder.Root);
				new PersistedBasesStatusUpdater<UpdateStatusSubset>(new TextWriterLogger(TextWriter.Null, "status"), new CurrentTimeProvider(TimeZoneInfo.Utc), configuration)
					.UpdateBasesStats(new BasesStats(null, new string[0], resultCode, ""));

				Assert.Equal(expected, configuration.Load<IUpdateStatus>().Status);
			}
		}

		[Theory]
		[InlineData(UpdateResultCode.NoError)]
		[InlineData(UpdateResultCode.RetranslationSuccessful)]
		public void UpdaterExceptionRefusesSuccessCodes(UpdateResultCode resultCode)
		{
			Assert.Throws<InvalidOperationException>(() => new UpdaterException(resultCode, "failed"));
		}

		private static BasesIssueDateProvider CreateIssueDateProvider(Func<IUpdateStatus> getStatus, TextWriter log, string timeZone)
		{
			var timeProvider = new CurrentTimeProvider(TimeZoneInfo.FindSystemTimeZoneById(timeZone));
			return new BasesIssueDateProvider(getStatus, UpdateHarness.Resources, new TextWriterLogger(log, "issue date"),
				new BasesIssueDateFormatter(timeProvider, CultureInfo.InvariantCulture));
		}
	}
}
