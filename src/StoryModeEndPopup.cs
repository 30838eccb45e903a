/*
 * Settles a story-mode fight as soon as the end popup awakes. Victory is decided by player 1's
 * remaining life. It sets the title and experience texts, awards experience to the fighter and, on
 * a win, to living team members, and stores the team's state and the cleared node. It also fills
 * battle statistics when available, hides the touch controls and may play an ad.
 * ContinueButtonAction closes the popup and loads the main menu with the story progress screen
 * chosen.
 */
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryModeEndPopup : Popup
{
	[SerializeField] private TextMeshProUGUI titleText;
	[SerializeField] private TextMeshProUGUI experienceText;
	[SerializeField] private TextMeshProUGUI statsText_Left;
	[SerializeField] private TextMeshProUGUI statsText_Right;
	[SerializeField] private TextMeshProUGUI statsText_ComboInfo;

	protected override void Awake()
	{
		base.Awake();
		// Any life above zero counts as a win; zero or less counts as a loss.
		bool victory = UFE.config.player1Character.currentLifePoints > 0;

		this.titleText.text = victory ? Localization.GetString("VersusMode.Title.Win") : Localization.GetString("VersusMode.Title.Lose");

		// Display the experience result:
		this.experienceText.text = victory ?
			Localization.GetStringFormatted("VersusMode.Experience.Win", Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience) :
			Localization.GetStringFormatted("VersusMode.Experience.Lose");

		// Give experience to the character that performed this combat (if won):
		Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(
			Singleton<GameManager>.Instance.FightManager.PlayerGameCharacter.Identifier,
			victory ? Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience : 0);

		if (victory)
		{
			// Give some experience to the other players as well:
			foreach (GameTeamMember teamMember in Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam)
			{
				// The selected member already received experience above, so it is skipped here to
				// avoid a second award.
				if (teamMember == Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectedMember) continue;
				// Fallen members are still passed to AddExperiencePoints, but with 0 points.
				int receivedExp = teamMember.IsDead ? 0 : Singleton<GameManager>.Instance.StoryModeManager.PerCombatExperience;
				Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(teamMember.CharacterIdentifier, receivedExp);
			}
		}

		// Save the persistent player team:
		float currentHealthRatio = UFE.config.player1Character.currentLifePoints / UFE.config.player1Character.lifePoints;
		// Only the fighter's health ratio is updated before the whole team is converted and stored
		// as the current chapter team.
		Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio = currentHealthRatio;
		Singleton<GameManager>.Instance.PersistentData.currentChapterTeam = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();

		if (victory)
		{
			// Save the current node identifier:
			int combatNodeID = Singleton<GameManager>.Instance.StoryModeManager.CurrentCombatNode.Identifier;
			// Nodes are recorded only on victory, so after a loss the cleared node is not
			// recorded.
			Singleton<GameManager>.Instance.PersistentData.AddTraversedStoryNode(combatNodeID);
		}

		BattleStatsManager battleStatsManager = Singleton<GameManager>.Instance.BattleStatsManager;

		// Without a stats manager the three stats texts keep their prefab contents.
		if (battleStatsManager != null)
		{
			BattleStats battleStats = battleStatsManager.BattleStats;

			this.statsText_Left.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Hits", battleStats.selfSuccessfulHits, battleStats.foeSuccessfulHits).UnescapeBasic();
			// The hit ratios are multiplied by 100 for percentage display; for example, 0.75
			// becomes 75.
			this.statsText_Right.text = Localization.GetStringFormatted(Localization.CurrentLanguage, "BattleStats.Accuracy", (battleStats.SelfHitRatio * 100), (battleStats.FoeHitRatio * 100)).UnescapeBasic();
			this.statsText_ComboInfo.text = Localization.GetStringFormatted("BattleStats.Combos", battleStats.maximumCombo);
		}

        ControlFreak2.CF2Input.activeRig.ShowOrHideTouchControls(false,true);

        // An ad is offered only to players who have made no real purchase, and only on odd combat
        // indices.
        if (Singleton<GameManager>.Instance.PersistentData.realPurchaseMade == false && Singleton<GameManager>.Instance.StoryModeManager.CombatIndex.IsOdd())
		{
            Singleton<GameManager>.Instance.AdsManager.ShowSkippableVideo_UnityTapjoy();
        }
    }

    public void ContinueButtonAction()
	{
		this.Close();

		// The initial screen is set before the load, so the main menu opens on story progress.
		Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
        SceneManager.LoadScene("MainMenu");
	}
}
