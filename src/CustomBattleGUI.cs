/*
 * Runs the in-fight HUD from UFE event overrides. Game begin restores carried-over health in
 * Survival and Story and finds the Button-3 and Button-4 adapters. Life changes and round starts
 * move the life bars, and each fixed update refreshes the gauges and enables those buttons from
 * one side's gauge. Alerts go to a per-player or main queue after SetStringValues fills their
 * tokens, and game end stores Survival results before the base handling runs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using ControlFreak2;
using PriledexSystem;
using SA.Common.Pattern;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using Extensions.UnityEngine;

public class CustomBattleGUI : BattleGUI {

	public CharacterPortrait player1Portrait;
	public CharacterPortrait player2Portrait;
	public CharacterPortrait player1TagPortrait1;
	public CharacterPortrait player1TagPortrait2;
	public CharacterPortrait player2TagPortrait1;
	public CharacterPortrait player2TagPortrait2;

	public GameplayBar player1LifeBar;
	public GameplayBar player2LifeBar;
	public GameplayBar player1SpecialBar;
	public GameplayBar player2SpecialBar;

	public GameplayAlert mainAlert;
	public GameplayAlert player1Alert;
	public GameplayAlert player2Alert;

	public TextMeshProUGUI timerText;

	public ControlFreakButtonAdapter button3Adapter;
	public ControlFreakButtonAdapter button4Adapter;

	public TextMeshProUGUI characterName1;
	public TextMeshProUGUI characterName2;

	/// <summary>
	/// Fills static HUD content from UFE's current players: portraits get the small profile picture
	/// with their health bar hidden, all four tag portraits are hidden, and both names are shown.
	/// </summary>
	void Awake ()
	{
		CharacterInfo player1 = UFE.GetPlayer1();
		CharacterInfo player2 = UFE.GetPlayer2();

		if (player1Portrait != null) {
			player1Portrait.CharacterSprite = player1.profilePictureSmall.CreateDefaultSprite();
			player1Portrait.HealthBarActive = false;
		}

		if (player2Portrait != null) {
			player2Portrait.CharacterSprite = player2.profilePictureSmall.CreateDefaultSprite();
			player2Portrait.HealthBarActive = false;
		}

		player1TagPortrait1.gameObject.SetActive (false);
		player1TagPortrait2.gameObject.SetActive (false);
		player2TagPortrait1.gameObject.SetActive (false);
		player2TagPortrait2.gameObject.SetActive (false);

		characterName1.text = player1.characterName;
		characterName2.text = player2.characterName;
	}

	void OnDestroy ()
	{
		OnHide();
	}

	protected override void OnGameBegin (CharacterInfo player1, CharacterInfo player2, StageOptions stage)
	{
		base.OnGameBegin(player1, player2, stage);

		// Survival and Story carry player 1's health ratio between fights, e.g. 0.5 of 1000 life
		// gives RoundToInt(500) + 1 = 501 points; other modes leave currentLifePoints untouched
		// here.
		if (GameManager.Instance.gameMode == PlayMode.Survival) {
			float healthRatio = GameManager.Instance.SurvivalModeManager.GetFirstAliveCharacterHealthRatio();
			player1.currentLifePoints = Mathf.RoundToInt(healthRatio * player1.lifePoints) + 1; // Just in case the floor operation brings the lifePoints to zero. A little bit more doesn't hurt much.
		} else if (GameManager.Instance.gameMode == PlayMode.Story) {
			float healthRatio = GameManager.Instance.StoryModeManager.PlayerTeam.SelectedMember.HealthRatio;
			player1.currentLifePoints = Mathf.RoundToInt(healthRatio * player1.lifePoints) + 1;
		}

		// Set without transition, after the carry-over above, so the bars start at it.
		player1LifeBar.SetFillImmediate(player1.currentLifePoints / player1.lifePoints);
		player2LifeBar.SetFillImmediate(player2.currentLifePoints / player2.lifePoints);

		// Get references to the control adapters
		{
			// If a control is missing from the active rig, its adapter field keeps its previous
			// value; DoFixedUpdate skips null adapters.
			TouchControl button3 = CF2Input.activeRig.FindTouchControl("Button-3");

			if (button3 != null)
			{
				button3Adapter = button3.GetComponentInChildren<ControlFreakButtonAdapter>();
			}
		}

		{
			TouchControl button4 = CF2Input.activeRig.FindTouchControl("Button-4");

			if (button4 != null)
			{
				button4Adapter = button4.GetComponentInChildren<ControlFreakButtonAdapter>();
			}
		}
	}

	protected override void OnGameEnd (CharacterInfo winner, CharacterInfo loser)
	{
		// A player 1 win saves the remaining ratio for the next fight, e.g. 450 of 1000 gives
		// 0.45; a loss saves 0, marks the battle lost and invalidates the last combat.
		if (GameManager.Instance.gameMode == PlayMode.Survival) {
			if (winner == UFE.GetPlayer1()) { // Player victory
				float healthRatio = winner.currentLifePoints / winner.lifePoints;
				GameManager.Instance.SurvivalModeManager.SetFirstAliveCharacterHealthRatio(healthRatio);
				GameManager.Instance.SurvivalModeManager.LastBattleWasVictory = true;
			} else { // Enemy victory
				GameManager.Instance.SurvivalModeManager.SetFirstAliveCharacterHealthRatio(0);
				GameManager.Instance.SurvivalModeManager.LastBattleWasVictory = false;
				GameManager.Instance.SurvivalModeManager.InvalidateLastCombat();
			}
		}

		base.OnGameEnd(winner, loser);
	}

	protected override void OnRoundEnd (CharacterInfo winner, CharacterInfo loser)
	{
		// Grants the achievement at most once: player 1 wins the round at full life (current
		// points truncated to int equal the maximum), achievements[0] is still false, and the
		// unlocked count equals the character count. The flag is set and saved right away so later
		// rounds skip this.
		if (winner == UFE.GetPlayer1 () && (int)winner.currentLifePoints == winner.lifePoints && !GameManager.Instance.PersistentData.achievements [0] &&
			GameManager.Instance.PersistentData.unlockedCharacters.Length == GameManager.Instance.CharacterManager.CharacterCount) {
			UM_GameServiceManager.Instance.UnlockAchievement ("achievement_untouchable");
			GameManager.Instance.PersistentData.achievements [0] = true;
			IdentityManager.Instance.Save (GameManager.Instance.PersistentData);
		}
	}

	protected override void OnRoundBegin (int roundNumber)
	{
		base.OnRoundBegin(roundNumber);

		// With 3 rounds, rounds 1 and 2 show the round alert and round 3 the final one;
		// single-round Story and Survival fights get the final text at once.
		if (roundNumber < UFE.config.roundOptions.totalRounds) {
			OnNewAlert(UFE.config.selectedLanguage.round, null);
		} else {
			OnNewAlert(UFE.config.selectedLanguage.finalRound, null);
		}

		player1LifeBar.SetFillImmediate(UFE.GetPlayer1().currentLifePoints / UFE.GetPlayer1().lifePoints);
		player2LifeBar.SetFillImmediate(UFE.GetPlayer2().currentLifePoints / UFE.GetPlayer2().lifePoints);
	}

	protected override void OnLifePointsChange (float newFloat, CharacterInfo player)
	{
		GameplayBar lifeBar = player.playerNum == 1 ? this.player1LifeBar : this.player2LifeBar;
		lifeBar.FillRatio = newFloat / player.lifePoints;
	}

	/// <summary>
	/// Ceil rounds up, so 9.2 seconds left shows as 10, and no time limit (infinity) as ∞. The
	/// mspace tag gives digits a fixed width, so the text does not shift as it counts.
	/// </summary>
	protected override void OnTimer (float time)
	{
		base.OnTimer(time);

		if (timerText != null)
		{
			var text = Mathf.Ceil(time).ToString().Replace("Infinity", "∞");

			this.timerText.text = string.Format("<mspace=3.5em>{0}", text);
		}
	}

	protected override void OnNewAlert(string msg, CharacterInfo player)
	{
		base.OnNewAlert(msg, player);

		ControlsScript controlsScript = null;
		GameplayAlert alert = null;

		// A player's own character routes to that player's alert with its controls script;
		// anything else, null included, goes to the main alert without one, so only %round% is
		// filled.
		if (player == this.player1.character) {
			controlsScript = UFE.GetPlayer1ControlsScript();
			alert = this.player1Alert;
		} else if (player == this.player2.character) {
			controlsScript = UFE.GetPlayer2ControlsScript();
			alert = this.player2Alert;
		} else {
			alert = this.mainAlert;
		}

		msg = SetStringValues(msg, controlsScript);

		alert.EnqueueMessage(msg);
	}

	protected override void OnTimeOver ()
	{
		base.OnTimeOver();

		mainAlert.EnqueueMessage(Localization.GetString("TimeOut"));

		// The lower life ratio loses by being zeroed, e.g. 300/1000 against 450/1000 zeroes player
		// 1; on an exact tie player 2 is zeroed.
		float player1Life = UFE.GetPlayer1().currentLifePoints / UFE.GetPlayer1().lifePoints;
		float player2Life = UFE.GetPlayer2().currentLifePoints / UFE.GetPlayer2().lifePoints;

		if (player1Life < player2Life) {
			UFE.GetPlayer1().currentLifePoints = 0;
		} else {
			UFE.GetPlayer2().currentLifePoints = 0;
		}
	}

	public override void DoFixedUpdate()
	{
		base.DoFixedUpdate();

		// Without a gauge the special bars keep their last fill, and the buttons follow it.
		if (UFE.config.gameGUI.hasGauge) {
			this.player1SpecialBar.FillRatio = UFE.config.player1Character.currentGaugePoints / UFE.config.player1Character.maxGaugePoints;
			this.player2SpecialBar.FillRatio = UFE.config.player2Character.currentGaugePoints / UFE.config.player2Character.maxGaugePoints;
		}

		// Thresholds sit just under 0.5 and 1 so a ratio that float division leaves a hair below
		// the mark still counts; an online client that is not host reads player 2's gauge instead.
		bool button3Active = player1SpecialBar.FillRatio >= 0.4999f; // It will be active after 50%
		bool button4Active = player1SpecialBar.FillRatio >= 0.9999f; // It will be active only after 100%

		if (GameManager.Instance.gameMode == PlayMode.Online && !GameManager.Instance.isNetworkHost) {
			button3Active = this.player2SpecialBar.FillRatio >= 0.4999f; // It will be active after 50%
			button4Active = this.player2SpecialBar.FillRatio >= 0.9999f; // It will be active only after 100%
		}

		if (this.button3Adapter != null)
		{
			this.button3Adapter.ButtonEnabled = button3Active;
		}

		if (this.button4Adapter != null)
		{
			this.button4Adapter.ButtonEnabled = button4Active;
		}

		if (UFE.isPaused ()) {
			mainAlert.HideAllMessages ();
		}
	}

	/// <summary>
	/// With a controls script, %combo% takes the opponent script's comboHits, and that count is
	/// registered in battle stats on every such call, token or not; %character% uses the script's
	/// own info, and %round% is filled for all messages.
	/// </summary>
	private string SetStringValues(string msg, ControlsScript controlsScript)
	{
		if (controlsScript != null)
		{
			msg = msg.Replace("%combo%", controlsScript.opControlsScript.comboHits.ToString());

			GameManager.Instance.BattleStatsManager.RegisterComboCount(controlsScript.opControlsScript.comboHits);
		}

		CharacterInfo characterInfo = controlsScript != null ? controlsScript.myInfo : null;

		if (characterInfo != null)
		{
			msg = msg.Replace("%character%", characterInfo.characterName);
		}

		msg = msg.Replace("%round%", UFE.config.currentRound.ToString());

		return msg;
	}

	public void ShowPauseScreen() {
		if (GameManager.Instance.gameMode == PlayMode.Online) { // Online mode doesn't allow pausing
			return;
		}

		UFE.ShowScreen(UFE.config.gameGUI.pauseScreen);
		UFE.PauseGame (true);
	}
}
