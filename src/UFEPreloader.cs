/*
 * Runs once when the scene starts. It sends a CombatStart analytics event tagged with the current
 * play mode. Then it either spends one energy and loads the combat scene, or, when energy is out,
 * shows a popup that returns to the main menu. Practice mode skips both the energy check and the
 * charge.
 */
using System.Collections;
using Extensions;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class UFEPreloader : MonoBehaviour
{
  // Initialization.
  private IEnumerator Start()
  {
    // Event.
    switch (GameManager.Instance.gameMode)
    {
      case PlayMode.Survival:
        Analytics.CustomEvent(
          "CombatStart",
          new System.Collections.Generic.Dictionary<string, object>
        {
          { "Mode", "Survival" },
        });
        break;

      // Versus mode is reported as Arcade and also records the player character's name.
      case PlayMode.Versus:
        Analytics.CustomEvent(
          "CombatStart",
          new System.Collections.Generic.Dictionary<string, object>
        {
          { "Mode", "Arcade" },
          { "Character", GameManager.Instance.FightManager.PlayerGameCharacter.Name }
        });
        break;

      case PlayMode.Online:
        Analytics.CustomEvent(
          "CombatStart",
          new System.Collections.Generic.Dictionary<string, object>
        {
          { "Mode", "Multiplayer" }
        });
        break;

      case PlayMode.Story:
        Analytics.CustomEvent(
          "CombatStart",
          new System.Collections.Generic.Dictionary<string, object>
        {
          { "Mode", "Story" },
          { "Chapter", GameManager.Instance.PersistentData.currentChapterIdentifier}
        });
        break;

      case PlayMode.Practice:
        Analytics.CustomEvent(
          "CombatStart",
          new System.Collections.Generic.Dictionary<string, object>
        {
          { "Mode", "Practice" },
        });
        break;
    }

    // If all good.
    if (GameManager.Instance.PersistentData.currentEnergy > 0 || 
    GameManager.Instance.gameMode == PlayMode.Practice)
    {
      // The outer condition lets practice through even with zero energy, so this check keeps
      // practice from spending any.
      if(GameManager.Instance.gameMode != PlayMode.Practice)
      {
        // Spend some energy to progress.
        GameManager.Instance.PersistentData.SpendEnergy(1);
      }

      // Wait period.
      yield return new WaitForSeconds(.4f);

      // Load combat scene.
      SceneManager.LoadScene("UFETrainingRoom");
    }
    else
    {
      MessageBoxPopup messageBoxPopup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
      // Title and caption use Spanish text only when the language code is "es", and every other
      // language gets English. The button text comes from the localization table instead.
      messageBoxPopup.TitleText = Localization.CurrentLanguage == "es" ? "Energía insuficiente" : "No energy";
      messageBoxPopup.CaptionText = Localization.CurrentLanguage == "es" ?
      "Volviendo al menú principal." : "Returning to the main menu.";
      messageBoxPopup.ButtonText = Localization.GetString("UI.Button.OK");
      // The main menu loads only after the player closes the popup, and its initial screen is set
      // to Main before the load.
      messageBoxPopup.OnPopupClose += () => 
      {
        GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
        SceneManager.LoadScene("MainMenu");
      };
    }
  }
}
