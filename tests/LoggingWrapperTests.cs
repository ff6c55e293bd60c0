/*
 * Checks what a logging wrapper around an update task reports after each run. CreateWrapper builds
 * the wrapper over a configuration, a task and three recording fakes: a StringWriter log, Facility
 * and Notifier. Each test executes the wrapper and compares what the fakes recorded. The wrapper
 * reads the update status through a delegate over the configuration, so tests set a status before
 * the run and let the task change it. That before/after pair decides what gets logged and
 * notified.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Enterprise.Common;
using Enterprise.Common.Logging;
using Enterprise.Configuration;
using Enterprise.Configuration.Subsets.Updates;
using Enterprise.Logging.AdvancedProtection;
using Enterprise.Scheduling;
using Enterprise.Scheduling.Remote;
using Enterprise.Solveno.Integration.Interfaces;
using Xunit;

namespace Enterprise.Updater.Tasks.Tests
{
	public class LoggingWrapperTests
	{
		[Fact]
		public void RefusedUpdateIsLoggedAsFailureAndReportedToTheAdministrationServer()
		{
			using (var harness = new UpdateHarness())
			{
				// The harness updater runs with a licensing provider that refuses updates, so the
				// wrapped task ends in the Failure state.
				var wrapper = CreateWrapper(harness.Configuration, harness.Updater, out var log, out var facility, out var notifier);

				wrapper.Execute(TaskStartReason.Scheduled);

				Assert.Equal(new[] { "Failure Scheduled" }, facility.Entries);
				// The expected text is built from three parts: the task name "bases" passed in
				// CreateWrapper, the licence message, and the issue-date text. The issue-date text
				// reports an unknown date because the fresh configuration holds none.
				var expected = "bases: the bases update failed: The licence does not allow updates. Bases issue date: Bases are corrupted: their issue date is unknown.";
				Assert.Contains("Information [wrapper] UpdateFailed: " + expected, log.ToString());
				// The same description reaches both the log and the notifier, under the
				// BasesUpdateError event type.
				Assert.Equal(new[] { "BasesUpdateError: " + expected }, notifier.Events);
			}
		}

		/// <summary>
		/// Failure to Successful is logged and notified with the event name given to the wrapper.
		/// Unknown to Successful is not treated as a recovery. Failure to Aborted is logged but not
		/// notified. Failure to Unknown produces neither. The facility gets an entry in all four
		/// cases.
		/// </summary>
		[Theory]
		[InlineData(LastUpdateState.Failure, LastUpdateState.Successful, "UpdateRestored", "BasesUpdateRestored")]
		[InlineData(LastUpdateState.Unknown, LastUpdateState.Successful, null, null)]
		[InlineData(LastUpdateState.Failure, LastUpdateState.Aborted, "the bases update was aborted", null)]
		[InlineData(LastUpdateState.Failure, LastUpdateState.Unknown, null, null)]
		public void OutcomeSwitchLogsAndNotifiesOnlyFailureRecoveryAndAbort(LastUpdateState before, LastUpdateState after, string logged, string notified)
		{
			using (var folder = new TestFolder())
			{
				var configuration = new XmlConfigurationManager(folder.Root);
				configuration.Modify<IUpdateStatus>(status => status.Status = before);
				// The task's only effect is writing the after state, so the wrapper sees exactly
				// the transition given by the case.
				var wrapper = CreateWrapper(configuration, new StatusSettingTask(() => configuration.Modify<IUpdateStatus>(status => status.Status = after)),
					out var log, out var facility, out var notifier);

				wrapper.Execute(TaskStartReason.Manual);

				Assert.Equal(new[] { after + " Manual" }, facility.Entries);
				// A null logged value requires an empty log. In that case Contains with "" on the
				// next line always passes, so this line is the real check.
				Assert.Equal(logged != null, log.ToString().Length > 0);
				Assert.Contains(logged ?? "", log.ToString());
				Assert.Equal(notified == null ? 0 : 1, notifier.Events.Count);
				// StartsWith with "" holds for any text, so the null case rests on the count check
				// above.
				Assert.StartsWith(notified ?? "", string.Join("", notifier.Events));
			}
		}

		[Fact]
		public void FailureWithoutResultCodeAndFailedTaskLogNothingToTheFacility()
		{
			using (var folder = new TestFolder())
			{
				var configuration = new XmlConfigurationManager(folder.Root);
				var failTask = false;
				// The flag lets one wrapper run twice: first the task stores Failure with no
				// result code, then it throws.
				var wrapper = CreateWrapper(configuration, new StatusSettingTask(() =>
					{
						if (failTask)
							throw new IOException("task failed");
						configuration.Modify<IUpdateStatus>(status => status.Status = LastUpdateState.Failure);
					}), out _, out var facility, out _);

				// A Failure status with no stored result code makes the wrapper throw
				// ArgumentException.
				Assert.Throws<ArgumentException>(() => wrapper.Execute(TaskStartReason.Manual));
				failTask = true;
				// The task's own exception comes out of the wrapper unchanged, and neither run
				// reaches the facility.
				Assert.Throws<IOException>(() => wrapper.Execute(TaskStartReason.Manual));
				Assert.Empty(facility.Entries);
			}
		}

		private static UpdateTaskLoggingWrapper CreateWrapper(IConfigurationManager configuration, IProgressReporter task, out StringWriter log, out Facility facility, out Notifier notifier)
		{
			log = new StringWriter();
			facility = new Facility();
			notifier = new Notifier();
			// Passing Load as a method group means the status is read on each call rather than
			// once here, so writes made by the task during Execute are seen. The issue-date logger
			// writes to TextWriter.Null so it cannot add text to the asserted log.
			var issueDateProvider = new BasesIssueDateProvider(configuration.Load<IUpdateStatus>, UpdateHarness.Resources, new TextWriterLogger(TextWriter.Null, "issue date"),
				new BasesIssueDateFormatter(new CurrentTimeProvider(TimeZoneInfo.Utc), CultureInfo.InvariantCulture));
			var parameters = new UpdateTaskLoggingWrapperParameters<IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase>>(issueDateProvider,
				configuration.Load<IUpdateStatus>, UpdateHarness.Resources, new TextWriterLogger<UpdaterEventType>(log, "wrapper"), notifier, task, facility, "bases");
			// "BasesUpdateRestored" is the event type the recovery case expects from the notifier.
			return new UpdateTaskLoggingWrapper(parameters, new SolvenoEventSettings("BasesUpdateRestored"));
		}

		/// <summary>
		/// Execute runs the given action whatever the start reason; TryAbort does nothing and
		/// ReportProgress returns null.
		/// </summary>
		private sealed class StatusSettingTask : IProgressReporter
		{
			public StatusSettingTask(Action execute)
			{
				_execute = execute;
			}

			public void Execute(TaskStartReason taskStartReason) => _execute();
			public void TryAbort() { }
			public object ReportProgress() => null;

			private readonly Action _execute;
		}

		private sealed class Facility : IUpdateLoggingFacility
		{
			public List<string> Entries { get; } = new List<string>();

			/// <summary>
			/// The issue date is ignored, so entries such as "Failure Scheduled" hold only the
			/// state and the reason.
			/// </summary>
			public void LogBasesUpdated(DateTime issueDate, LastUpdateState state, TaskStartReason taskStartReason) => Entries.Add(state + " " + taskStartReason);
		}

		private sealed class Notifier : IProductSpecificSolvenoEventsNotifier<SolvenoEventSettingsFactoryBase>
		{
			public List<string> Events { get; } = new List<string>();

			public SolvenoEventSettingsFactoryBase SolvenoEventSettingsFactory { get; } = new SolvenoEventSettingsFactoryBase();

			public void NotifyEvent(SolvenoEvent solvenoEvent) => Events.Add(solvenoEvent.EventType + ": " + solvenoEvent.Description);
		}
	}
}
