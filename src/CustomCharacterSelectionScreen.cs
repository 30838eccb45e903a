/*
 * Character selection that picks nothing: each fixed update runs default navigation, and one frame
 * after the screen is shown a coroutine sets UFE's first two configured characters and first
 * stage, makes both players human and starts the game.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;

public class CustomCharacterSelectionScreen : CharacterSelectionScreen
{
	public AudioClip moveCursorSound;

	public override void DoFixedUpdate()
	{
		base.DoFixedUpdate();

		this.DefaultNavigationSystem(this.moveCursorSound, this.selectSound, this.cancelSound);
	}

	public override void OnShow ()
	{
		base.OnShow ();

		this.HighlightOption(this.FindFirstSelectable(), null); // Automatically selects the first Selectable object on the screen.

		StartCoroutine(StartLaunchingMultiplayerFight());
	}

	private IEnumerator StartLaunchingMultiplayerFight()
	{
		yield return null;

		UFE.SetPlayer1(UFE.config.characters[0]);
		UFE.SetPlayer2(UFE.config.characters[1]);
		UFE.SetStage(UFE.config.stages[0]);

		UFE.SetCPU(1, false);
		UFE.SetCPU(2, false);
		UFE.StartGame();
	}
}
