using System;
using System.Collections.Generic;
using UnityEngine;

namespace Extensions.UnityEngine
{
	/// <summary>
	/// An axis of a transform's position or rotation.
	/// </summary>
	public enum TransformAxis
	{
		X,
		Y,
		Z
	}

	/// <summary>
	/// Extension helpers for transforms. Space.World works on position and eulerAngles,
	/// Space.Self on localPosition and localEulerAngles.
	/// </summary>
	public static class TransformExtensions
	{
		public static void SetRotationEulerByAxis(this Transform transform, TransformAxis axis, float angle, Space space)
		{
			if (space == Space.World)
				transform.eulerAngles = With(transform.eulerAngles, axis, angle);
			else
				transform.localEulerAngles = With(transform.localEulerAngles, axis, angle);
		}

		public static void SetPositionX(this Transform transform, float x, Space space)
		{
			SetPosition(transform, TransformAxis.X, x, space);
		}

		public static void SetPositionY(this Transform transform, float y, Space space)
		{
			SetPosition(transform, TransformAxis.Y, y, space);
		}

		public static void SetPositionZ(this Transform transform, float z, Space space)
		{
			SetPosition(transform, TransformAxis.Z, z, space);
		}

		/// <summary>
		/// Destroys every child object. As with any Destroy, they leave at the end of the frame.
		/// </summary>
		public static void DestroyChildren(this Transform transform)
		{
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				global::UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// The T component of each direct child that has one, in child order.
		/// </summary>
		public static List<T> ChildrenAsComponents<T>(this Transform transform) where T : Component
		{
			var components = new List<T>(transform.childCount);

			for (int i = 0; i < transform.childCount; i++)
			{
				T component = transform.GetChild(i).GetComponent<T>();

				if (component != null) components.Add(component);
			}

			return components;
		}

		/// <summary>
		/// Reorders the children that have a T component by the comparison; they come first, the
		/// others after them.
		/// </summary>
		public static void SortChildren<T>(this Transform transform, Comparison<T> comparison) where T : Component
		{
			List<T> children = transform.ChildrenAsComponents<T>();
			children.Sort(comparison);

			for (int i = 0; i < children.Count; i++)
			{
				children[i].transform.SetSiblingIndex(i);
			}
		}

		private static void SetPosition(Transform transform, TransformAxis axis, float value, Space space)
		{
			if (space == Space.World)
				transform.position = With(transform.position, axis, value);
			else
				transform.localPosition = With(transform.localPosition, axis, value);
		}

		private static Vector3 With(Vector3 vector, TransformAxis axis, float value)
		{
			switch (axis)
			{
			case TransformAxis.X:
				vector.x = value;
				break;
			case TransformAxis.Y:
				vector.y = value;
				break;
			default:
				vector.z = value;
				break;
			}

			return vector;
		}
	}
}
