// Stand-in for the maker's framework: the current time in a time zone.
using System;

namespace Enterprise.Common
{
	public interface ICurrentTimeProvider
	{
		TimeZoneInfo LocalTimeZoneInfo { get; }

		DateTime GetCurrentLocalTime();

		DateTime ToLocalTime(DateTime dateTime);
	}

	/// <summary>
	/// Reads the system clock; local time is the given time zone's.
	/// </summary>
	public sealed class CurrentTimeProvider : ICurrentTimeProvider
	{
		public CurrentTimeProvider(TimeZoneInfo localTimeZoneInfo)
		{
			LocalTimeZoneInfo = localTimeZoneInfo;
		}

		public TimeZoneInfo LocalTimeZoneInfo { get; }

		public DateTime GetCurrentLocalTime()
		{
			return ToLocalTime(DateTime.UtcNow);
		}

		/// <summary>
		/// A time that is not marked local counts as UTC.
		/// </summary>
		public DateTime ToLocalTime(DateTime dateTime)
		{
			return TimeZoneInfo.ConvertTime(dateTime.Kind == DateTimeKind.Local ? dateTime : DateTime.SpecifyKind(dateTime, DateTimeKind.Utc), LocalTimeZoneInfo);
		}
	}
}
