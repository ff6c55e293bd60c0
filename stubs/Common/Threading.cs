// Stand-in for the maker's framework: guards, delayed jobs and the polling daemon base.
using System;
using System.Threading;
using Enterprise.Common.Logging;

namespace Enterprise.Common.Threading
{
	public interface IReadWriteGuard
	{
		T ExecuteWithReadAccess<T>(Func<T> func);
		T ExecuteGuarded<T>(Func<T> func);
		void ExecuteGuarded(Action action);
	}

	/// <summary>
	/// Read access is shared; guarded means exclusive write access.
	/// </summary>
	public sealed class ReadWriteGuard : IReadWriteGuard
	{
		public T ExecuteWithReadAccess<T>(Func<T> func)
		{
			_lock.EnterReadLock();
			try
			{
				return func();
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}

		public T ExecuteGuarded<T>(Func<T> func)
		{
			_lock.EnterWriteLock();
			try
			{
				return func();
			}
			finally
			{
				_lock.ExitWriteLock();
			}
		}

		public void ExecuteGuarded(Action action)
		{
			ExecuteGuarded<object>(() => { action(); return null; });
		}

		private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
	}

	public interface ICancelableDelayedJob
	{
		void Cancel();
	}

	public sealed class EmptyCancelableDelayedJob : ICancelableDelayedJob
	{
		public static readonly EmptyCancelableDelayedJob Instance = new EmptyCancelableDelayedJob();

		public void Cancel()
		{
		}
	}

	public interface IDelayedJobExecuter
	{
		/// <summary>
		/// Runs the job now and then once every period until it is cancelled.
		/// </summary>
		ICancelableDelayedJob StartPeriodicJobNow(TimeSpan period, Action job);
	}

	/// <summary>
	/// Polls through the job executer; an exception from Poll is logged and polling goes on.
	/// </summary>
	public abstract class Daemon
	{
		protected Daemon(IDelayedJobExecuter delayedJobExecuter, IComponentLogger logger)
		{
			_delayedJobExecuter = delayedJobExecuter;
			_logger = logger;
		}

		protected abstract TimeSpan PollPeriod { get; }

		protected abstract void Poll();

		/// <summary>
		/// The delay is one period of a job whose first run, at once, only marks the start; its
		/// second run, after the delay, ends it and starts polling.
		/// </summary>
		protected void StartJobAfterDelay(TimeSpan delay)
		{
			var delayStarted = false;
			ICancelableDelayedJob delayJob = null;
			delayJob = _delayedJobExecuter.StartPeriodicJobNow(delay, () =>
			{
				if (!delayStarted)
				{
					delayStarted = true;
					return;
				}

				delayJob.Cancel();
				_delayedJobExecuter.StartPeriodicJobNow(PollPeriod, SafePoll);
			});
		}

		private void SafePoll()
		{
			ExceptionHandling.CriticalExceptionSafeHandle(Poll, _logger.WriteException);
		}

		private readonly IDelayedJobExecuter _delayedJobExecuter;
		private readonly IComponentLogger _logger;
	}
}
