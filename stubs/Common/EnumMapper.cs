// Stand-in for the maker's framework: maps enum values through attributes declared on the source members.
using System;
using System.Linq;

namespace Enterprise.Common
{
	/// <summary>
	/// Declares on an enum member the value of another enum that it maps to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class MapToAttribute : Attribute
	{
		public MapToAttribute(object value)
		{
			Value = value;
		}

		public object Value { get; }
	}

	public static class EnumMapper
	{
		public static TTo Map<TFrom, TTo>(TFrom value)
		{
			var member = typeof(TFrom).GetField(value.ToString());
			var mapping = member?.GetCustomAttributes(typeof(MapToAttribute), false).Cast<MapToAttribute>().FirstOrDefault(attribute => attribute.Value is TTo);
			if (mapping == null)
				throw new InvalidEnumValueException(value);

			return (TTo)mapping.Value;
		}
	}
}
