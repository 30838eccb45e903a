using UnityEngine;

namespace Extensions.UnityEngine.UI
{
	/// <summary>
	/// Extension helpers that show, hide and lock canvas groups.
	/// </summary>
	public static class CanvasGroupExtensions
	{
		/// <summary>
		/// Lets the group take clicks and input again.
		/// </summary>
		public static void EnableAllInteraction(this CanvasGroup canvasGroup)
		{
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}

		/// <summary>
		/// Stops the group from taking clicks and input; it stays visible.
		/// </summary>
		public static void DisableAllInteraction(this CanvasGroup canvasGroup)
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		/// <summary>
		/// Activates the object and shows the group, ready for input.
		/// </summary>
		public static void ShowAndActivate(this CanvasGroup canvasGroup)
		{
			canvasGroup.gameObject.SetActive(true);
			canvasGroup.alpha = 1f;
			canvasGroup.EnableAllInteraction();
		}

		/// <summary>
		/// Hides the group and locks it; the object stays active, so it can still be found by its tag.
		/// </summary>
		public static void HideAndDeactivate(this CanvasGroup canvasGroup)
		{
			canvasGroup.alpha = 0f;
			canvasGroup.DisableAllInteraction();
		}
	}
}
