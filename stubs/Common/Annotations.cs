// Stand-in for the maker's framework: code annotation markers.
using System;

namespace Enterprise.Common
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class NotNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class ItemNotNullAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NullIsOkAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class ConcurrentAttribute : Attribute
	{
	}
}
