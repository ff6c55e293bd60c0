// Stand-in for the maker's framework: collection extension methods.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Enterprise.Common.Collections
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}

		public static void ReplaceContentWithRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			var newItems = items.ToList();
			collection.Clear();
			newItems.ForEach(collection.Add);
		}
	}
}
