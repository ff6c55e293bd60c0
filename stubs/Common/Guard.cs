// Stand-in for the maker's framework: argument and state guards.
using System;
using System.Linq;

namespace Enterprise.Common
{
	public static class Guard
	{
		public static void CheckTrue(bool condition, string message)
		{
			if (!condition)
				throw new InvalidOperationException(message);
		}

		public static void CheckFalse(bool condition, string message)
		{
			CheckTrue(!condition, message);
		}
	}

	public static class AdvancedGuard
	{
		/// <summary>
		/// Takes an anonymous object and throws naming each of its properties that is null.
		/// </summary>
		public static void CheckValuesNotNull(object values)
		{
			var nullNames = values.GetType().GetProperties().Where(property => property.GetValue(values) == null).Select(property => property.Name).ToArray();
			if (nullNames.Length > 0)
				throw new ArgumentNullException(string.Join(", ", nullNames));
		}
	}

	[Serializable]
	public class InvalidEnumValueException : Exception
	{
		public InvalidEnumValueException(object value) : base("Unexpected enum value: " + value)
		{
		}
	}
}
