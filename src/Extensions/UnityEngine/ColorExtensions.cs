using UnityEngine;

namespace Extensions.UnityEngine
{
	public static class ColorExtensions
	{
		/// <summary>
		/// The same color with another alpha.
		/// </summary>
		public static Color WithAlpha(this Color color, float alpha)
		{
			return new Color(color.r, color.g, color.b, alpha);
		}
	}
}
