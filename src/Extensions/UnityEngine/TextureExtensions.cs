using UnityEngine;

namespace Extensions.UnityEngine
{
	public static class TextureExtensions
	{
		/// <summary>
		/// A sprite of the whole texture, pivoted at its center.
		/// </summary>
		public static Sprite CreateDefaultSprite(this Texture2D texture)
		{
			return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		}
	}
}
