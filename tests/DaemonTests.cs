/*
 * Tests for the bases status monitoring daemon. ManualJobExecuter records every periodic job the
 * daemon starts and runs it once at start; after that a job runs only when the test calls Run. The
 * first test walks the daemon through each step. A 3-minute delay job starts 30-second polling,
 * outdated bases start a 24-hour reminder, and current bases cancel the reminder with one
 * up-to-date notice. Messages returns fixed texts and Notifier records each notice as a string, so
 * a notice shows which message fed each argument. The second test checks that an enabler file next
 * to the test binaries shortens the reminder period.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Common.Updater;
using Enterprise.Configuration.Subsets.Updates;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class DaemonTests
	{
		[Fact]
		public void OutdatedBasesStartOneReminderAndCurrentBasesCancelItWithOneUpToDateNotice()
		{
			var executer = new ManualJobExecuter();
			var notifier = new Notifier();
			// An issue date 10 days back is past the 7-day limit given to the expiration checker,
			// so the bases count as outdated.
			var status = new UpdateStatusSubset { IsConsistent = true, IssueDate = DateTime.UtcNow.AddDays(-10) };
			var retryPeriod = BasesStatusMonitoringDaemonRetryNotificationTimeoutProvider.GetPeriod();
			new BasesStatusMonitoringDaemon(executer, () => status, new BasesExpirationChecker(TimeSpan.FromDays(7)), new Messages(), notifier, retryPeriod,
				new BasesIssueDateFormatter(new CurrentTimeProvider(TimeZoneInfo.Utc), CultureInfo.InvariantCulture), new TextWriterLogger(TextWriter.Null, "daemon"));

			Assert.Equal(TimeSpan.FromMinutes(3), executer.Jobs[0].Period);
			// Constructing the daemon starts the 3-minute delay job, and that job's run at start
			// gives no notice.
			Assert.Empty(notifier.Notices);

			// The delay passes: polling starts and the outdated bases start the reminder at once.
			executer.Jobs[0].Run();
			// Running the delay job again starts polling, as the second job, and the outdated
			// bases add the reminder as the third.
			var poll = executer.Jobs[1];
			Assert.Equal(TimeSpan.FromSeconds(30), poll.Period);
			Assert.Equal(TimeSpan.FromHours(24), executer.Jobs[2].Period);
			// The reminder's run at start sends the first outdated notice right away, with Warning
			// severity.
			Assert.Equal(new[] { "outdated: subject, body, message, Warning" }, notifier.Notices);

			poll.Run();
			executer.Jobs[2].Run();
			// A second poll while the bases are still outdated starts no further reminder. Only
			// the reminder's own run adds the second notice.
			Assert.Equal(3, executer.Jobs.Count);
			Assert.Equal(2, notifier.Notices.Count);

			// Inconsistent bases leave the state as it is.
			status.IsConsistent = false;
			// Inconsistent bases are neither outdated nor current here, so the reminder must stay
			// active.
			poll.Run();
			Assert.False(executer.Jobs[2].IsCanceled);

			status.IsConsistent = true;
			status.IssueDate = DateTime.UtcNow;
			poll.Run();
			poll.Run();
			// The first poll on current bases cancels the reminder and sends one up-to-date
			// notice. The second poll sends nothing more, leaving three notices.
			Assert.True(executer.Jobs[2].IsCanceled);
			// GetBasesUpToDate passes the formatted date through unchanged. The expected text is
			// therefore the "g" format plus the UTC formatter's " (UTC+00:00)".
			Assert.Equal("up to date: " + status.IssueDate.Value.ToString("g", CultureInfo.InvariantCulture) + " (UTC+00:00)", notifier.Notices[2]);
			Assert.Equal(3, notifier.Notices.Count);
		}

		[Fact]
		public void FastNotificationsEnablerShortensTheReminderPeriod()
		{
			// An empty file is enough; only its presence in the base directory is expected to
			// change the period.
			var enabler = Path.Combine(AppContext.BaseDirectory, "fast_bases_status_monitoring_notifications.enabler");
			File.WriteAllText(enabler, "");
			try
			{
				Assert.Equal(TimeSpan.FromSeconds(30), BasesStatusMonitoringDaemonRetryNotificationTimeoutProvider.GetPeriod());
			}
			finally
			{
				// The file is deleted even when the assertion fails, so later calls get the normal
				// 24-hour period again.
				File.Delete(enabler);
			}
		}

		/// <summary>
		/// Runs a job once when it starts, and again only when the test says its period has passed.
		/// </summary>
		private sealed class ManualJobExecuter : IDelayedJobExecuter
		{
			public List<Job> Jobs { get; } = new List<Job>();

			/// <summary>
			/// The period is only recorded, never timed. The job is returned so the daemon can
			/// cancel it.
			/// </summary>
			public ICancelableDelayedJob StartPeriodicJobNow(TimeSpan period, Action job)
			{
				var started = new Job { Period = period, Action = job };
				Jobs.Add(started);
				started.Run();
				return started;
			}
		}

		private sealed class Job : ICancelableDelayedJob
		{
			public TimeSpan Period { get; set; }
			public Action Action { get; set; }
			public bool IsCanceled { get; private set; }

			public void Run()
			{
				// After Cancel a job's runs do nothing, which lets the test check that a cancelled
				// reminder stays silent.
				if (!IsCanceled)
					Action();
			}

			public void Cancel()
			{
				IsCanceled = true;
			}
		}

		private sealed class Messages : IBasesStatusNotificationMessagesProvider
		{
			public string GetBasesOutdated(string formattedBasesIssueDate) => "message";
			public string GetBasesUpToDate(string formattedBasesIssueDate) => formattedBasesIssueDate;
			public string GetBasesOutdatedEmailSubject() => "subject";
			public string GetBasesOutdatedEmailBody(string formattedBasesIssueDate) => "body";
		}

		private sealed class Notifier : IBasesStatusNotifier
		{
			public List<string> Notices { get; } = new List<string>();

			public void NotifyUpToDate(string body) => Notices.Add("up to date: " + body);

			public void NotifyOutdated(string body, string subject, string message, EventSeverity severity) =>
				Notices.Add($"outdated: {subject}, {body}, {message}, {severity}");
		}
	}
}
