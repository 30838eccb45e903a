using System;
using UnityEngine;

namespace Extensions.Attributes
{
	/// <summary>
	/// Marks a reference field that should be assigned; the message says what is missing.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class WarningIfNullAttribute : PropertyAttribute {

		private readonly string message;

		public WarningIfNullAttribute(string message)
		{
			this.message = message;
		}
	}
}
