using System;
using System.Collections.Generic;

namespace Extensions.System.Colections
{
	/// <summary>
	/// List helpers that work on any IList, arrays included. Results are new lists; random picks use
	/// Unity's random generator.
	/// </summary>
	public static class ListExtensions
	{
		/// <summary>
		/// The items that match, in order. This filters: it does not map like LINQ's Select.
		/// </summary>
		public static IList<T> Select<T>(this IList<T> list, Func<T, bool> predicate)
		{
			var result = new List<T>();

			foreach (T item in list)
			{
				if (predicate(item)) result.Add(item);
			}

			return result;
		}

		/// <summary>
		/// A random item; an empty list gives the default value.
		/// </summary>
		public static T RandomItem<T>(this IList<T> list)
		{
			return list.Count == 0 ? default(T) : list[global::UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// A random item among those that match; none matching gives the default value.
		/// </summary>
		public static T RandomItem<T>(this IList<T> list, Func<T, bool> predicate)
		{
			return list.Select(predicate).RandomItem();
		}

		/// <summary>
		/// Adds the item unless it is null (a destroyed Unity object counts as null).
		/// </summary>
		public static void AddIfNotNull<T>(this List<T> list, T item)
		{
			global::UnityEngine.Object unityObject = item as global::UnityEngine.Object;

			if (item != null && (unityObject is null || unityObject != null))
			{
				list.Add(item);
			}
		}

		public static IList<TOut> ConvertItems<T, TOut>(this IList<T> list, Func<T, TOut> converter)
		{
			var result = new List<TOut>(list.Count);

			foreach (T item in list)
			{
				result.Add(converter(item));
			}

			return result;
		}

		/// <summary>
		/// The first item that matches, or the default value.
		/// </summary>
		public static T Find<T>(this IList<T> list, Predicate<T> match)
		{
			foreach (T item in list)
			{
				if (match(item)) return item;
			}

			return default(T);
		}

		public static bool Exists<T>(this IList<T> list, Predicate<T> match)
		{
			foreach (T item in list)
			{
				if (match(item)) return true;
			}

			return false;
		}

		public static bool IndexIsValid<T>(this IList<T> list, int index)
		{
			return index >= 0 && index < list.Count;
		}

		public static List<T> ToList<T>(this IEnumerable<T> items)
		{
			return new List<T>(items);
		}
	}
}
