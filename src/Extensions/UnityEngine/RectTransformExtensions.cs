using UnityEngine;

namespace Extensions.UnityEngine
{
	/// <summary>
	/// Extension helpers for rect transforms; each sets one coordinate and keeps the others.
	/// </summary>
	public static class RectTransformExtensions
	{
		/// <summary>
		/// Sets the horizontal anchors: SetAnchorX(0, 0.5f) spans the left half of the parent.
		/// </summary>
		public static void SetAnchorX(this RectTransform rectTransform, float min, float max)
		{
			rectTransform.anchorMin = new Vector2(min, rectTransform.anchorMin.y);
			rectTransform.anchorMax = new Vector2(max, rectTransform.anchorMax.y);
		}

		/// <summary>
		/// Sets the x of the anchored position.
		/// </summary>
		public static void SetPosX(this RectTransform rectTransform, float x)
		{
			rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
		}
	}
}
