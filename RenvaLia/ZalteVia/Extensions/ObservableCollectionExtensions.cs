/*
 * Bulk helpers for ObservableCollection that still raise one change notification per item:
 * AddRange skips items already present, RemoveRange skips absent ones, and ReplaceItem swaps an
 * item in place.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalteVia.Extensions
{
	public static class ObservableCollectionExtensions
	{
		public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				if (collection.Contains(item)) { continue; }

				collection.Add(item);
			}
		}
		public static void RemoveRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
		{
			foreach (var item in items)
			{
				if (!collection.Contains(item)) { continue; }

				collection.Remove(item);
			}
		}
		public static bool ReplaceItem<T>(this ObservableCollection<T> collection, T oldItem, T newItem) where T : class
		{
			// IndexOf uses the type's equality, so only the first equal item is replaced; false
			// means the collection is unchanged.
			int index = collection.IndexOf(oldItem);
			if (index == -1) return false;

			collection[index] = newItem;
			return true;
		}
	}
}
