namespace Extensions.System
{
	/// <summary>
	/// Extension helpers for integers; every range is inclusive at both ends.
	/// </summary>
	public static class IntegerExtensions
	{
		/// <summary>
		/// Divides in floating point: 1.DivideAsFloat(4) gives 0.25.
		/// </summary>
		public static float DivideAsFloat(this int value, int divisor)
		{
			return (float)value / divisor;
		}

		public static int ClampTo(this int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// Negative values give 0.
		/// </summary>
		public static int ClampToPositive(this int value)
		{
			return value < 0 ? 0 : value;
		}

		public static bool IsOdd(this int value)
		{
			return value % 2 != 0;
		}

		public static bool InRange(this int value, int min, int max)
		{
			return value >= min && value <= max;
		}

		/// <summary>
		/// Whether the value equals any of the given values: 3.EqualsRange(3, 4) is true.
		/// </summary>
		public static bool EqualsRange(this int value, params int[] values)
		{
			foreach (int other in values)
			{
				if (value == other) return true;
			}
			return false;
		}

		/// <summary>
		/// Modulo that is never negative for a positive modulus: -1.Mod(5) gives 4.
		/// </summary>
		public static int Mod(this int value, int modulus)
		{
			int result = value % modulus;
			return result < 0 ? result + modulus : result;
		}
	}
}
