// Stand-in for the maker's framework: bases expiry and bases status notifications.
using System;
using Enterprise.Common.Logging;

namespace Enterprise.Common.Updater
{
	public class BasesExpirationChecker
	{
		public BasesExpirationChecker(TimeSpan maximumBasesAge)
		{
			_maximumBasesAge = maximumBasesAge;
		}

		/// <summary>
		/// Bases are expired when their issue date is older than the maximum age against the current time.
		/// </summary>
		public bool AreBasesExpired(DateTime issueDate)
		{
			return DateTime.UtcNow - issueDate.ToUniversalTime() > _maximumBasesAge;
		}

		private readonly TimeSpan _maximumBasesAge;
	}

	public interface IBasesStatusNotifier
	{
		void NotifyUpToDate(string body);
		void NotifyOutdated(string body, string subject, string message, EventSeverity severity);
	}
}
