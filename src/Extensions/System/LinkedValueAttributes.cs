/*
 * Two attributes that attach one fixed value, a string or an integer, to any kind of target, read
 * back through Value; each is allowed once per target and is not inherited.
 */
using System;

namespace Extensions.System
{
	[AttributeUsage(AttributeTargets.All , AllowMultiple = false, Inherited = false)]
	public sealed class LinkedStringAttribute : Attribute
	{
		private string value;

		public LinkedStringAttribute (string value)
		{
			this.value = value;
		}

		public string Value
		{
			get { return this.value; }
		}
	}

	[AttributeUsage(AttributeTargets.All , AllowMultiple = false, Inherited = false)]
	public sealed class LinkedIntegerAttribute : Attribute
	{
		private int value;

		public LinkedIntegerAttribute (int value)
		{
			this.value = value;
		}

		public int Value
		{
			get { return this.value; }
		}
	}
}
