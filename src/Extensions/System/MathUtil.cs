using System;

namespace Extensions.System
{
	public static class MathUtil
	{
		/// <summary>
		/// A sine wave of t (radians) scaled to swing between min and max: min at -1, max at +1.
		/// </summary>
		public static float BoundedSin(float min, float max, float t)
		{
			return min + (max - min) * 0.5f * (1f + (float)Math.Sin(t));
		}
	}
}
