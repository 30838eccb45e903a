namespace Extensions.System
{
	/// <summary>
	/// Extension helpers for floats; every range is inclusive at both ends.
	/// </summary>
	public static class FloatExtensions
	{
		public static float ClampTo(this float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}

		/// <summary>
		/// Clamps to [0, 1].
		/// </summary>
		public static float ClampToUnit(this float value)
		{
			return value.ClampTo(0f, 1f);
		}
	}
}
