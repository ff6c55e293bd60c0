/*
 * Turns a bases issue date into a display string: the local time in the short general "g" pattern,
 * followed by its UTC offset in parentheses.
 */
using System;
using Enterprise.Common;

namespace Enterprise.Updater.Tasks
{
	public class BasesIssueDateFormatter
	{
		public BasesIssueDateFormatter(ICurrentTimeProvider timeProvider, IFormatProvider formatProvider)
		{
			_timeProvider = timeProvider;
			_formatProvider = formatProvider;
		}

		public string ToFormattedLocalTimeWithUtcOffset(DateTime basesIssueDate)
		{
			var localTime = _timeProvider.ToLocalTime(basesIssueDate);
			// The offset is computed for the issue date itself, not for the current moment, so the
			// shown offset matches that date's rule.
			var utcOffset = _timeProvider.LocalTimeZoneInfo.GetUtcOffset(basesIssueDate);
			
			return localTime.ToString("g", _formatProvider) + " (" + utcOffset.ToFormattedUtcOffset(_formatProvider) + ")";
		}

		private readonly ICurrentTimeProvider _timeProvider;
		private readonly IFormatProvider _formatProvider;
	}
}
