/*
 * When shown, makes the main menu open on its main screen and loads the MainMenu scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class CustomConnectionLostScreen : ConnectionLostScreen {

	public override void OnShow () {
		GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
		SceneManager.LoadScene("MainMenu");
	}
}
