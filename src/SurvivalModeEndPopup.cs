/*
 * Builds the survival-mode popup for the end of a fight as soon as it wakes. It first checks the
 * combat-count achievement, then fills the hit, accuracy and combo texts from the battle stats and
 * sets the title, portraits and buttons from the survival manager. While the team can continue it
 * shows each member's health and a Continue button; otherwise it shows game over and awards the
 * run's experience. Continue asks the survival manager for another fight and loads the fight scene
 * once the request resolves, and Retreat returns to the main menu.
 */
using System.Collections.Generic;
using Extensions.System;
using Extensions.UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SurvivalModeEndPopup : Popup
{
    [SerializeField] private CanvasGroup winGroup;
    [SerializeField] private CanvasGroup defeatGroup;

    [SerializeField] private List<CharacterPortrait> characterPortraits;

    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI subtitleText;
    [SerializeField] private TextMeshProUGUI statsText_Left;
    [SerializeField] private TextMeshProUGUI statsText_Right;
    [SerializeField] private TextMeshProUGUI statsText_ComboInfo;

    [SerializeField] private GameObject continueButton;

    protected override void Awake()
    {
        base.Awake();

        CheckAchievement();

        BattleStatsManager battleStatsManager = GameManager.Instance.BattleStatsManager;

        if (battleStatsManager != null)
        {
            BattleStats battleStats = battleStatsManager.BattleStats;
            statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
            // Ratios are multiplied by 100 for the accuracy text, so a SelfHitRatio of 0.75 is
            // passed as 75.
            statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.SelfHitRatio * 100f, battleStats.FoeHitRatio * 100f).UnescapeBasic();
            statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
        }

        CharacterManager characterManager = GameManager.Instance.CharacterManager;
        SurvivalModeManager survivalModeManager = GameManager.Instance.SurvivalModeManager;

        subtitleText.text = Localization.GetStringFormatted("SurvivalMode.Subtitle", survivalModeManager.CurrentCombat, survivalModeManager.CurrentExperiencePoints).UnescapeBasic();

        if (survivalModeManager.IsTeamAbleToContinue)
        {
            winGroup.ShowAndActivate();
            defeatGroup.HideAndDeactivate();

            if (survivalModeManager.LastBattleWasVictory)
            {
                titleText.text = Localization.GetString("SurvivalMode.Title.Win");
            }
            else
            {
                titleText.text = Localization.GetString("SurvivalMode.Title.Lose");
            }

            for (int i = 0; i < characterPortraits.Count; i++)
            {
                // Item1 is used as a character identifier and Item2 as a health ratio for the team
                // member at index i.
                var info = survivalModeManager.GetCharacterStatus(i);
                characterPortraits[i].CharacterSprite = characterManager.GetCharacter(info.Item1).Portrait;
                characterPortraits[i].HealthRatio = info.Item2;
                // A ratio below 0.00001 counts as no health left and crosses the portrait out:
                // 0.000005 is crossed out, 0.01 is not.
                characterPortraits[i].CrossedOut = info.Item2 < 0.00001f;
            }

            continueButton.SetActive(true);
        }
        else
        {
            winGroup.HideAndDeactivate();
            defeatGroup.ShowAndActivate();

            titleText.text = Localization.GetString("SurvivalMode.Title.GameOver");

            // On game over the run's CurrentExperiencePoints go to each of the characters at
            // status indices 0, 1 and 2.
            for (int i = 0; i < 3; i++)
            {
                var info = survivalModeManager.GetCharacterStatus(i);
                GameManager.Instance.PersistentData.AddExperiencePoints(info.Item1, survivalModeManager.CurrentExperiencePoints);
            }

            continueButton.SetActive(false);
        }

        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);

        if (!GameManager.Instance.PersistentData.realPurchaseMade)
        {
            // Without a real purchase, a skippable video plays after odd combats only: combat 3
            // shows one, combat 4 does not.
            if (survivalModeManager.CurrentCombat.IsOdd())
            {
                GameManager.Instance.AdsManager.ShowSkippableVideo_UnityTapjoy();
            }
        }
    }

    public void RetreatButtonAction()
    {
        Close();
        GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
        SceneManager.LoadScene("MainMenu");
    }

    public void ContinueButtonAction()
    {
        // Health is recovered by 0.1 first, and both handlers are attached before RequestFight, so
        // a result raised during the call is still received.
        GameManager.Instance.SurvivalModeManager.RecoverHealth(0.1f);
        GameManager.Instance.SurvivalModeManager.OnFightRequestSuccess += OnFightRequestSucceded;
        GameManager.Instance.SurvivalModeManager.OnFightRequestFail += OnFightRequestFailed;
        GameManager.Instance.SurvivalModeManager.RequestFight();
    }

    private void OnFightRequestSucceded()
    {
        GameManager.Instance.SurvivalModeManager.OnFightRequestSuccess -= OnFightRequestSucceded;
        GameManager.Instance.SurvivalModeManager.OnFightRequestFail -= OnFightRequestFailed;
        Close();
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnFightRequestFailed(string message)
    {
        // Failure follows the same steps as success: both handlers are removed, so each request is
        // handled once, then the popup closes and the fight scene loads.
        GameManager.Instance.SurvivalModeManager.OnFightRequestSuccess -= OnFightRequestSucceded;
        GameManager.Instance.SurvivalModeManager.OnFightRequestFail -= OnFightRequestFailed;
        Close();
        SceneManager.LoadScene("UFEPreloader");
    }

    private void CheckAchievement()
    {
        // Entry 3 of the saved achievements array keeps the unlock to a single time; it is set and
        // saved right after the unlock call.
        if (GameManager.Instance.SurvivalModeManager.currentCombat >= 8 
            && GameManager.Instance.PersistentData.achievements[3] == false)
        {
            SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_to_life_and_death");
            GameManager.Instance.PersistentData.achievements[3] = true;
            PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(GameManager.Instance.PersistentData);
        }
    }
}
