/*
 * Shows a pause popup in place of a pause screen and unpauses UFE once that popup closes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomPauseScreen : PauseScreen {
	void OnDestroy ()
	{
		OnHide();
	}

	public override void OnShow() {
		// If a pause or mode-end popup is already open, no second popup appears and the game is
		// unpaused at once.
		if (
			PopupManager.Instance.HasPopup<PauseGamePopup>() ||
			PopupManager.Instance.HasPopup<VersusModeEndPopup>() ||
			PopupManager.Instance.HasPopup<SurvivalModeEndPopup>() ||
			PopupManager.Instance.HasPopup<StoryModeEndPopup>()
		) {
			UFE.PauseGame (false);
			return;
		}

		PauseGamePopup popup = PopupManager.Instance.ShowPopup<PauseGamePopup>();
		popup.OnPopupClose += OnPausePopupClosed;
	}

	void OnPausePopupClosed() {
		UFE.PauseGame (false);
	}
}
