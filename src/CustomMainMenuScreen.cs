/*
 * Turns the main menu into a fight launcher: one frame after being shown it copies the fight
 * manager's player, foe and stage into UFE's first character and stage slots, sets life from the
 * level gap, picks UFE's game mode and CPU flags, then starts, hosts or joins. Each fixed update
 * runs default menu navigation with this screen's sounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Extensions.System;
using SA.Common.Pattern;

public class CustomMainMenuScreen : MainMenuScreen
{
	public AudioClip selectSound;
	public AudioClip cancelSound;
	public AudioClip moveCursorSound;

	/// <summary>
	/// Holds UFE.config once the launch coroutine runs.
	/// </summary>
	private GlobalInfo globalInfo;

	/// <summary>
	/// Gives less life against a stronger opponent. The gap, opponent level minus own, goes through
	/// ClampTo with bounds -5 and 5 to pick a case, and the result is scaled by 4/5 in integer
	/// math: own 2 against 5 gives 3, 850 and 680; own 5 against 2 gives -3, 1600 and 1280. A gap
	/// matching no case keeps 1000, giving 800.
	/// </summary>
	public static int GetHealth (int levelOfCharacterToSet, int opponentLevel)
	{
		int healthPoints = 1000;

		switch (IntegerExtensions.ClampTo (opponentLevel - levelOfCharacterToSet, -5, 5)) {
		case -5:
			healthPoints = 2400;
			break;
		case -4:
			healthPoints = 2000;
			break;
		case -3:
			healthPoints = 1600;
			break;
		case -2:
			healthPoints = 1240;
			break;
		case -1:
			healthPoints = 1120;
			break;
		case 0:
			healthPoints = 1000;
			break;
		case 1:
			healthPoints = 950;
			break;
		case 2:
			healthPoints = 900;
			break;
		case 3:
			healthPoints = 850;
			break;
		case 4:
			healthPoints = 800;
			break;
		case 5:
			healthPoints = 750;
			break;
		}

		return healthPoints * 4 / 5;
	}

	public override void DoFixedUpdate ()
	{
		base.DoFixedUpdate();

		this.DefaultNavigationSystem(this.moveCursorSound, this.selectSound, this.cancelSound);
	}

	public override void OnShow ()
	{
		base.OnShow ();

		this.HighlightOption(this.FindFirstSelectable(), null); // Automatically selects the first Selectable object on the screen.

		StartCoroutine(StartLaunchingFight());
	}

	/// <summary>
	/// Overwrites a UFE character slot in place; both picture sizes use the portrait. Only moves[0]
	/// is rebuilt: basic animations come from the character or the manager defaults, and the
	/// attacks are the existing ones minus those tagged with GameCharacter.MoveTag, followed by
	/// regular moves, punching combos, kicking combos, the special and the ultimate, in that order.
	/// </summary>
	private void SetCharacter(CharacterInfo baseCharacter, GameCharacter gameCharacter)
	{
		baseCharacter.characterName = gameCharacter.Name;
		baseCharacter.characterPrefab = gameCharacter.CharacterDefinition.characterPrefab;
		baseCharacter.avatar = gameCharacter.CharacterDefinition.avatar;
		baseCharacter.profilePictureSmall = gameCharacter.Portrait.texture;
		baseCharacter.profilePictureBig = gameCharacter.Portrait.texture;

		if (gameCharacter.Animations != null) {
			baseCharacter.moves[0].basicMoves.idle.clip1 = gameCharacter.Animations.MainIdle;
			baseCharacter.moves[0].basicMoves.idle.clip2 = gameCharacter.Animations.SecondaryIdle;
			baseCharacter.moves[0].basicMoves.jumpStraight.clip1 = gameCharacter.Animations.Jumping;
			baseCharacter.moves[0].basicMoves.moveForward.clip1 = gameCharacter.Animations.MoveForward;
			baseCharacter.moves[0].basicMoves.crouching.clip1 = gameCharacter.Animations.Crouching;
		} else {
			baseCharacter.moves[0].basicMoves.idle.clip1 = GameManager.Instance.CharacterManager.DefaultAnimations.MainIdle;
			baseCharacter.moves[0].basicMoves.idle.clip2 = GameManager.Instance.CharacterManager.DefaultAnimations.SecondaryIdle;
			baseCharacter.moves[0].basicMoves.jumpStraight.clip1 = GameManager.Instance.CharacterManager.DefaultAnimations.Jumping;
			baseCharacter.moves[0].basicMoves.moveForward.clip1 = GameManager.Instance.CharacterManager.DefaultAnimations.MoveForward;
			baseCharacter.moves[0].basicMoves.crouching.clip1 = GameManager.Instance.CharacterManager.DefaultAnimations.Crouching;
		}

		// Cleared first, so an intro is only present when SignatureMoves.Intro supplies one.
		baseCharacter.moves[0].cinematicIntro = null;

		if (baseCharacter.moves[0].attackMoves == null) {
			baseCharacter.moves[0].attackMoves = new MoveInfo[0];
		}

		// Nulls go first because the tag filter reads each entry's description.
		baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.RemoveAllByPredicateAndReturn(moveInfo => moveInfo == null);
		baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.RemoveAllByPredicateAndReturn(moveInfo => moveInfo.description.ContainsIgnoreCase(GameCharacter.MoveTag));

		if (gameCharacter.RegularMoveSet != null) {
			foreach (MoveInfo moveInfo in gameCharacter.RegularMoveSet.Moves) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(moveInfo);
			}
		} else {
			foreach (MoveInfo moveInfo in GameManager.Instance.CharacterManager.DefaultRegularMoveSet.Moves) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(moveInfo);
			}
		}

		if (gameCharacter.PunchingComboSet != null) {
	        foreach(MoveInfo comboMoveInfo in gameCharacter.PunchingComboSet.ComboMoves) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(comboMoveInfo);
			}
		}

		if (gameCharacter.KickingComboSet != null) {
	        foreach(MoveInfo comboMoveInfo in gameCharacter.KickingComboSet.ComboMoves) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(comboMoveInfo);
			}
		}

		if (gameCharacter.SignatureMoves != null) {
			if (gameCharacter.SignatureMoves.Intro != null) {
				baseCharacter.moves[0].cinematicIntro = gameCharacter.SignatureMoves.Intro;
			}

			if (gameCharacter.SignatureMoves.Special != null) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(gameCharacter.SignatureMoves.Special);
			}

			if (gameCharacter.SignatureMoves.Ultimate != null) {
				baseCharacter.moves[0].attackMoves = baseCharacter.moves[0].attackMoves.AppendAndReturn(gameCharacter.SignatureMoves.Ultimate);
			}
		}
	}

	/// <summary>
	/// The stage name is set empty rather than copied.
	/// </summary>
	private void SetStage(StageOptions baseStage, StageDefinition stageDefinition) {
		baseStage.stageName = string.Empty;
		baseStage.prefab = stageDefinition.prefab;
		baseStage.screenshot = stageDefinition.screenshot;
		baseStage.music = stageDefinition.music;
		baseStage.leftBoundary = stageDefinition.leftBoundary;
		baseStage.rightBoundary = stageDefinition.rightBoundary;
		baseStage.groundFriction = stageDefinition.groundFriction;
	}

	private IEnumerator StartLaunchingFight ()
	{
		// Waits one frame, so setup runs after OnShow has returned.
		yield return null;

		globalInfo = UFE.config;

		// Story and Survival fights are single-round; others play three.
		if (GameManager.Instance.gameMode == PlayMode.Story || GameManager.Instance.gameMode == PlayMode.Survival) {
			globalInfo.roundOptions.totalRounds = 1;
		} else {
			globalInfo.roundOptions.totalRounds = 3;
		}

		SetCharacter(globalInfo.characters[0], GameManager.Instance.FightManager.PlayerGameCharacter);
		SetCharacter(globalInfo.characters[1], GameManager.Instance.FightManager.FoeGameCharacter);

		int playerLevel = GameManager.Instance.FightManager.PlayerEffectiveLevel;
		int foeLevel = GameManager.Instance.FightManager.FoeEffectiveLevel;

		bool isOnline = GameManager.Instance.gameMode == PlayMode.Online;

		// Online gives both sides a flat 1000; elsewhere the foe's call swaps the levels, so a gap
		// that costs one side life gives the other more.
		globalInfo.characters[0].lifePoints = isOnline ? 1000 : GetHealth(playerLevel, foeLevel);
		globalInfo.characters[1].lifePoints = isOnline ? 1000 : GetHealth(foeLevel, playerLevel);

		// In the Story chapter whose identifier is 1, the foe's life is scaled to four fifths
		// again, e.g. 800 becomes 640.
		if (GameManager.Instance.gameMode == PlayMode.Story && GameManager.Instance.StoryModeManager.CurrentStoryChapterPrefab.Identifier == 1) {
			globalInfo.characters[1].lifePoints = (int)(globalInfo.characters[1].lifePoints * 4f / 5f);
		}

		SetStage(globalInfo.stages[0], GameManager.Instance.FightManager.stageDefinition);

		UFE.SetPlayer1(globalInfo.characters[0]);
		UFE.SetPlayer2(globalInfo.characters[1]);
		UFE.SetStage(globalInfo.stages[0]);

		// DynamicGI.UpdateEnvironment refreshes environment lighting after the skybox and ambient
		// color change.
		RenderSettings.skybox = Resources.Load<Material>("Skybox/Materials/Skybox");
		RenderSettings.ambientSkyColor = GameManager.Instance.FightManager.stageDefinition.ambientLightColor;
		DynamicGI.UpdateEnvironment();

		// Only versus mode, used for every mode besides Online and Practice, makes player 2 a CPU.
		if (GameManager.Instance.gameMode == PlayMode.Online) {
			UFE.gameMode = GameMode.NetworkGame;
			UFE.SetCPU(1, false);
			UFE.SetCPU(2, false);
		} else if (GameManager.Instance.gameMode == PlayMode.Practice) {
			UFE.gameMode = GameMode.TrainingRoom;
			UFE.SetCPU(1, false);
			UFE.SetCPU(2, false);
		} else {
			UFE.gameMode = GameMode.VersusMode;
			UFE.SetCPU(1, false);
			UFE.SetCPU(2, true);
		}

		// Another frame passes between configuring UFE and starting the fight.
		yield return null;

		// The online host hosts, an online client joins at the game client's remote address, and
		// other modes start locally.
		if (GameManager.Instance.gameMode == PlayMode.Online && GameManager.Instance.isNetworkHost) {
			UFE.HostGame();
		} else if (GameManager.Instance.gameMode == PlayMode.Online && !GameManager.Instance.isNetworkHost) {
			UFE.JoinGame(GameManager.Instance.GameClient.RemoteIPAddress);
		} else {
			UFE.StartGame();
		}
	}
}
