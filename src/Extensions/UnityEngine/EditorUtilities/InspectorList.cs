using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Extensions.UnityEngine.EditorUtilities
{
	/// <summary>
	/// A serialized list that the editor draws as a reorderable list. Derive a non-generic
	/// [Serializable] class from it for each item type, as Unity serializes no generic field type.
	/// </summary>
	[Serializable]
	public class InspectorList<T> : IList<T>
	{
		[SerializeField]
		private List<T> items = new List<T>();

		public T this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(T item) { items.Add(item); }

		public void Clear() { items.Clear(); }

		public bool Contains(T item) { return items.Contains(item); }

		public void CopyTo(T[] array, int arrayIndex) { items.CopyTo(array, arrayIndex); }

		public int IndexOf(T item) { return items.IndexOf(item); }

		public void Insert(int index, T item) { items.Insert(index, item); }

		public bool Remove(T item) { return items.Remove(item); }

		public void RemoveAt(int index) { items.RemoveAt(index); }

		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
