/*
 * Watches whether the bases have expired and sends notifications about it. Every 30 seconds,
 * starting three minutes after construction, Poll reads the issue date. It acts only when the
 * update status yields one. A flag records whether outdated notifications are currently being
 * sent. The first expired reading sets it and starts a periodic job that repeats the outdated
 * notice at the retry interval. The first fresh reading after that clears it, cancels the job and
 * sends one up-to-date notice. Between these transitions a poll does nothing, so each notice is
 * tied to a change of state.
 */
using System;
using Enterprise.Common;
using Enterprise.Common.Helpers;
using Enterprise.Common.Logging;
using Enterprise.Common.Threading;
using Enterprise.Common.Updater;
using Enterprise.Configuration.Subsets.Updates;

namespace Enterprise.Updater.Tasks
{
	public static class BasesStatusMonitoringDaemonRetryNotificationTimeoutProvider
	{
		public static TimeSpan GetPeriod()
		{
			// The retry interval is 30 seconds when the enabler file is in the product binary
			// directory, and 24 hours otherwise.
			return
				SpecialBehaviourFileExistsChecker.DoesFileExistInProductBinaryDirectory(
					"fast_bases_status_monitoring_notifications.enabler")
					? TimeSpan.FromSeconds(30)
					: TimeSpan.FromHours(24);
		}
	}

	[Concurrent]
	public sealed class BasesStatusMonitoringDaemon : Daemon
	{
		public BasesStatusMonitoringDaemon(
			IDelayedJobExecuter delayedJobExecuter, 
			Func<IUpdateStatus> updateStatus, 
			BasesExpirationChecker expirationChecker, 
			IBasesStatusNotificationMessagesProvider basesStatusNotificationMessagesProvider, 
			IBasesStatusNotifier notifier, 
			TimeSpan retryNotificationTimeout, 
			BasesIssueDateFormatter basesIssueDateFormatter, 
			IComponentLogger logger,
			EventSeverity basesOutdatedEventSeverity = EventSeverity.Warning
			) : base(delayedJobExecuter, logger)
		{
			_delayedJobExecuter = delayedJobExecuter;
			_updateStatus = updateStatus;
			_expirationChecker = expirationChecker;
			_basesStatusNotificationMessagesProvider = basesStatusNotificationMessagesProvider;
			_notifier = notifier;
			_retryNotificationTimeout = retryNotificationTimeout;
			_basesIssueDateFormatter = basesIssueDateFormatter;
			_basesOutdatedEventSeverity = basesOutdatedEventSeverity;

			// The first job is delayed by three minutes after construction.
			StartJobAfterDelay(TimeSpan.FromMinutes(3));
		}

		protected override TimeSpan PollPeriod => TimeSpan.FromSeconds(30);

		protected override void Poll()
		{
			DoIfBasesAreConsistent(CheckBasesStatus);
		}

		private void CheckBasesStatus(DateTime consistentBasesIssueDate)
		{
			if (_expirationChecker.AreBasesExpired(consistentBasesIssueDate))
			{
				// Once the periodic job is running, later expired polls must not start a second
				// one.
				if (_isPeriodicNotificationSendingMode)
					return;

				_isPeriodicNotificationSendingMode = true;

				// The job starts now, so the first outdated notice goes out at once. With a
				// 24-hour timeout, it then repeats daily until a poll finds fresh bases.
				_notifyAboutBasesOutdatedTask = _delayedJobExecuter.StartPeriodicJobNow(_retryNotificationTimeout, 
					() => DoIfBasesAreConsistent(NotifyBasesOutdated));
			}
			else
			{
				if (!_isPeriodicNotificationSendingMode)
					return;
				
				_isPeriodicNotificationSendingMode = false;
				// Cancelling is safe even before any job has started, because the field starts as
				// the empty job instance rather than null.
				_notifyAboutBasesOutdatedTask.Cancel();

				var basesIssueDate = _basesIssueDateFormatter.ToFormattedLocalTimeWithUtcOffset(consistentBasesIssueDate);
				var emailBody = _basesStatusNotificationMessagesProvider.GetBasesUpToDate(basesIssueDate);

				_notifier.NotifyUpToDate(emailBody);
			}
		}

		private void NotifyBasesOutdated(DateTime consistentBasesIssueDate)
		{
			// The job runs on its own schedule and re-reads the status, so expiry is checked again
			// here. If the bases became fresh in the meantime, nothing is sent.
			if (!_expirationChecker.AreBasesExpired(consistentBasesIssueDate))
				return;

			var basesIssueDate = _basesIssueDateFormatter.ToFormattedLocalTimeWithUtcOffset(consistentBasesIssueDate);

			_notifier.NotifyOutdated(
				_basesStatusNotificationMessagesProvider.GetBasesOutdatedEmailBody(basesIssueDate),
				_basesStatusNotificationMessagesProvider.GetBasesOutdatedEmailSubject(),
				_basesStatusNotificationMessagesProvider.GetBasesOutdated(basesIssueDate),
				_basesOutdatedEventSeverity);
		}

		private void DoIfBasesAreConsistent(Action<DateTime> doOnConsistentBasesIssueDate)
		{
			var basesIssueDate = _updateStatus().GetIssueDateForUi();

			// No issue date, for example for bases the UI treats as inconsistent, means no check
			// and no notification on this pass.
			if (!basesIssueDate.HasValue)
				return;

			doOnConsistentBasesIssueDate(basesIssueDate.Value);
		}

		/// <summary>
		/// Set and cleared only by CheckBasesStatus; it records whether the periodic outdated job
		/// is currently active.
		/// </summary>
		private bool _isPeriodicNotificationSendingMode;
		private readonly IDelayedJobExecuter _delayedJobExecuter;
		private readonly Func<IUpdateStatus> _updateStatus;
		private readonly BasesExpirationChecker _expirationChecker;
		private readonly IBasesStatusNotificationMessagesProvider _basesStatusNotificationMessagesProvider;
		private readonly IBasesStatusNotifier _notifier;
		private readonly TimeSpan _retryNotificationTimeout;
		private readonly BasesIssueDateFormatter _basesIssueDateFormatter;
		private readonly EventSeverity _basesOutdatedEventSeverity;

		private ICancelableDelayedJob _notifyAboutBasesOutdatedTask = EmptyCancelableDelayedJob.Instance;
	}
}
