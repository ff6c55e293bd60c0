// Stand-in for the maker's framework: general extension methods.
using System;
using System.Globalization;

namespace Enterprise.Common
{
	public static class FuncExtensions
	{
		public static Func<T> ToNotNullResultGuarded<T>(this Func<T> func) where T : class
		{
			return () => func() ?? throw new InvalidOperationException("Null result of " + typeof(T).Name);
		}
	}

	public static class TimeSpanExtensions
	{
		/// <summary>
		/// Gives the offset as "UTC+03:00".
		/// </summary>
		public static string ToFormattedUtcOffset(this TimeSpan offset, IFormatProvider formatProvider)
		{
			var sign = offset < TimeSpan.Zero ? "-" : "+";
			return "UTC" + sign + offset.Duration().ToString(@"hh\:mm", formatProvider ?? CultureInfo.InvariantCulture);
		}
	}
}
