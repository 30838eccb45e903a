/*
 * Field-only property attributes for inspector drawing, each allowed once per field:
 * LimitedAttribute stores a float minimum and maximum, and DrawAsReorderableListAttribute stores
 * the name of a serialized property. Both only hold values; no range checking or drawing happens
 * here.
 */
using System;
using UnityEngine;

namespace Extensions.Attributes
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class LimitedAttribute : PropertyAttribute {

		private readonly float min;
		private readonly float max;

		public LimitedAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float Min {
			get {
				return min;
			}
		}

		public float Max {
			get {
				return max;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class DrawAsReorderableListAttribute : PropertyAttribute {

		private readonly string serializedPropertyName;

		public DrawAsReorderableListAttribute(string serializedPropertyName)
		{
			this.serializedPropertyName = serializedPropertyName;
		}

		public string SerializedPropertyName {
			get {
				return this.serializedPropertyName;
			}
		}

	}
}
