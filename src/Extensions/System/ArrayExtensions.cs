using System;
using System.Collections.Generic;

namespace Extensions.System
{
	/// <summary>
	/// Array helpers that leave the array as it is and return a new one.
	/// </summary>
	public static class ArrayExtensions
	{
		public static T[] AppendAndReturn<T>(this T[] array, T item)
		{
			T[] result = new T[array.Length + 1];
			Array.Copy(array, result, array.Length);
			result[array.Length] = item;
			return result;
		}

		/// <summary>
		/// An item already in the array gives the same array back.
		/// </summary>
		public static T[] AppendUniqueAndReturn<T>(this T[] array, T item)
		{
			return Array.IndexOf(array, item) >= 0 ? array : array.AppendAndReturn(item);
		}

		public static T[] RemoveAllByPredicateAndReturn<T>(this T[] array, Predicate<T> match)
		{
			return Array.FindAll(array, item => !match(item));
		}

		/// <summary>
		/// A random element, each position equally likely: {0, 0, 1}.NextInRange() gives 0 twice as
		/// often as 1.
		/// </summary>
		public static T NextInRange<T>(this T[] array)
		{
			return array[global::UnityEngine.Random.Range(0, array.Length)];
		}
	}
}
