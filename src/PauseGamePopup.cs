using UnityEngine;
using Extensions.UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Provides structure and functionality to in-game "pause popup", including options for
/// resuming the game, setting game settings and leaving the game.
/// </summary>
public class PauseGamePopup : Popup {




	/// <summary>
	/// Shows "game settings"popup.
	/// </summary>
	public void ShowOptionsPopup() {
		Singleton<PopupManager>.Instance.ShowPopup<SettingsPopup>();
	}

	/// <summary>
	/// Exits the game to main menu.
	/// </summary>
	public void ReturnToMainMenu() {
		// Leaving story mode asks for confirmation first; other modes leave at once.
		if (Singleton<GameManager>.Instance.gameMode == PlayMode.Story) {

			var popup = Singleton<PopupManager>.Instance.ShowPopup<YesNoPopup>();
			popup.TitleText = Localization.GetString("Popup.LeavingStoryBattle.Title");
			popup.CaptionText = Localization.GetString("Popup.LeavingStoryBattle.Caption");
			// Leave is the negative answer, Stay the positive one.
			popup.NegativeButtonText = Localization.GetString("UI.Button.Leave");
			popup.PositiveButtonText = Localization.GetString("UI.Button.Stay");
			popup.OnNegativeResponse += () => {
				Close();

				// The player's current health share is stored on the selected team member so the
				// story continues from it.
				var healthRatio = UFE.GetPlayer1().currentLifePoints / UFE.GetPlayer1().lifePoints;
				Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio = healthRatio;

				// Set before loading so the main menu opens on the story progress screen.
				Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
				SceneManager.LoadScene("MainMenu");
			};
			
		} else {
			Close();
			Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.Main;
			SceneManager.LoadScene("MainMenu");
		}
	}


}
