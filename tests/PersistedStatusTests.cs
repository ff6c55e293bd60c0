/*
 * Checks that the persisted bases status updater writes bases stats, and later the
 * licence-violation result, into an XML configuration. Each write is read back through Load.
 */
using System;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Updater.Tasks.Interfaces;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class PersistedStatusTests
	{
		[Fact]
		public void StoresStatsInOneChangeAndTheLicenceViolationResultAlone()
		{
			using (var folder = new TestFolder())
			{
				var configuration = new XmlConfigurationManager(folder["config"]);
				var updater = new PersistedBasesStatusUpdater<UpdateStatusSubset>(new TextWriterLogger(TextWriter.Null, "status"), new CurrentTimeProvider(TimeZoneInfo.Utc), configuration);
				var issueDate = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc);

				// One call stores the issue date, black list names, result code, report and
				// last-update time, and derives the Successful state from the Success code.
				updater.UpdateBasesStats(new BasesStats(issueDate, new[] { "black.lst" }, UpdateResultCode.Success, "av.dat"));

				var status = configuration.Load<IUpdateStatus>();
				Assert.Equal(issueDate, status.IssueDate);
				Assert.Equal(new[] { "black.lst" }, status.BlackListFileNames);
				Assert.Equal(UpdateResultCode.Success, status.ResultCode);
				Assert.Equal(LastUpdateState.Successful, status.Status);
				Assert.Equal("av.dat", status.UpdateReport);
				// The last-update time comes from a UTC clock, so it is checked against the
				// current time with a minute's margin.
				Assert.True(DateTime.UtcNow - status.DateOfLastUpdate < TimeSpan.FromMinutes(1));

				// Only the result code and the state change; the issue date and black list from
				// the earlier call stay.
				updater.SetUpdateFailedDueToLicenseViolationStatus();

				status = configuration.Load<IUpdateStatus>();
				Assert.Equal(UpdateResultCode.ErrorWhenUpdateBasesFailedDueToLicenseRestriction, status.ResultCode);
				Assert.Equal(LastUpdateState.Failure, status.Status);
				Assert.Equal(issueDate, status.IssueDate);
				Assert.Equal(new[] { "black.lst" }, status.BlackListFileNames);
			}
		}
	}
}
