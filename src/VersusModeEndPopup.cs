/*
 * Builds the versus-mode popup for the end of a fight as soon as it wakes. It works out which
 * fighter is the local player, awards experience on a win scaled by the foe's level, and fills the
 * title, experience and stats texts from the local player's side. Online the repeat and characters
 * buttons are hidden; the button actions close the popup and load the fight or main-menu scene.
 */
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class VersusModeEndPopup : Popup
{
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI experienceText;
    [SerializeField] private TextMeshProUGUI statsText_Left;
    [SerializeField] private TextMeshProUGUI statsText_Right;
    [SerializeField] private TextMeshProUGUI statsText_ComboInfo;

    [SerializeField] private GameObject repeatButton;
    [SerializeField] private GameObject charactersButton;

    private bool won;

    protected override void Awake()
    {
        base.Awake();

        // Online clients control player 2, so their own life points, fighter and foe level are read
        // from that side instead.
        float localPlayerLifePoints = UFE.GetPlayer1().currentLifePoints;
        GameCharacter localCharacter = GameManager.Instance.FightManager.PlayerGameCharacter;
        int foeEffectiveLevel = GameManager.Instance.FightManager.FoeEffectiveLevel;

        if (GameManager.Instance.gameMode == PlayMode.Online && !GameManager.Instance.isNetworkHost)
        {
            localPlayerLifePoints = UFE.GetPlayer2().currentLifePoints;
            localCharacter = GameManager.Instance.FightManager.FoeGameCharacter;
            foeEffectiveLevel = GameManager.Instance.FightManager.PlayerEffectiveLevel;
        }

        // Any life above 0.001 counts as a win.
        if (localPlayerLifePoints > 0.001f)
        {
            // Experience rises with the foe's effective level: level 1 gives 20, level 2 or 3
            // gives 35, and level 4 or more gives 50, because the later check overrides the
            // earlier one.
            int gainedExperience = 20;

            if (foeEffectiveLevel >= 2)
            {
                gainedExperience = 35;
            }

            if (foeEffectiveLevel >= 4)
            {
                gainedExperience = 50;
            }

            // Kept for MainMenuButtonAction, which offers its one-time popup only after a win.
            won = true;

            // Experience goes to the local fighter, which is the foe character when the local side
            // is an online client.
            GameManager.Instance.PersistentData.AddExperiencePoints(localCharacter.Identifier, gainedExperience);

            this.titleText.text = Localization.GetString("VersusMode.Title.Win");
            experienceText.text = Localization.GetStringFormatted("VersusMode.Experience.Win", gainedExperience);
        }
        else
        {
            this.titleText.text = Localization.GetString("VersusMode.Title.Lose");
            experienceText.text = Localization.GetStringFormatted("VersusMode.Experience.Lose");
        }

        BattleStatsManager battleStatsManager = GameManager.Instance.BattleStatsManager;

        if (battleStatsManager != null)
        {
            // Offline games and the online host pass the self values first, and an online client
            // passes the foe values first, to match the side swap above.
            if (GameManager.Instance.gameMode != PlayMode.Online || (GameManager.Instance.gameMode == PlayMode.Online && GameManager.Instance.isNetworkHost))
            {
                BattleStats battleStats = battleStatsManager.BattleStats;
                statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
                statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.SelfHitRatio * 100f, battleStats.FoeHitRatio * 100f).UnescapeBasic();
                statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
            }
            else
            {
                BattleStats battleStats = battleStatsManager.BattleStats;
                statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.foeSuccessfulHits, battleStats.selfSuccessfulHits).UnescapeBasic();
                statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", battleStats.FoeHitRatio * 100f, battleStats.SelfHitRatio * 100f).UnescapeBasic();
                statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
            }
        }

        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false, true);

        if (GameManager.Instance.gameMode == PlayMode.Online)
        {
            repeatButton.SetActive(false);
            charactersButton.SetActive(false);
        }

        if (!GameManager.Instance.PersistentData.realPurchaseMade)
        {
            // Unlike the survival popup, this shows the skippable video after every fight when no
            // real purchase was made.
            GameManager.Instance.AdsManager.ShowSkippableVideo_UnityTapjoy();
        }
    }

    public void RetryButtonAction()
    {
        Close();
        SceneManager.LoadScene("UFEPreloader");
    }

    public void CharacterButtonAction()
    {
        Close();
        GameManager.Instance.mainMenuInitialScreen = GameScreen.CharacterSelection;
        SceneManager.LoadScene("MainMenu");
    }

    public void MainMenuButtonAction()
    {
        Close();
        GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
        SceneManager.LoadScene("MainMenu");

        if (won)
        {
            // ShowPopupOnce with the key "TutorialLevel" can return null, so the texts are set
            // only when a popup came back.
            MessageBoxPopup popup = Singleton<PopupManager>.Instance.ShowPopupOnce<MessageBoxPopup>("TutorialLevel");
            if (popup != null)
            {
                popup.TitleText = Localization.GetString("Popup.TutorialXP.Title");
                popup.CaptionText = Localization.GetString("Popup.TutorialXP.Caption");
                popup.ButtonText = Localization.GetString("UI.Button.OK");
            }
        }

    }
}
