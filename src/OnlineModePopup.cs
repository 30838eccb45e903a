using UnityEngine;
using System;

/// <summary>
/// Provides structure and functionality for "online mode selection" popup, used for
/// "Create Game", "Join Game" options on game start.
/// </summary>
public class OnlineModePopup : Popup {

	/// <summary>
	/// Create game button action callback.
	/// </summary>
	public event Action OnCreateGameRequest = () => {};
	/// <summary>
	/// Join game button action callback.
	/// </summary>
	public event Action OnJoinToGameRequest = () => {};



	/// <summary>
	/// Create game button action.
	/// </summary>
	public void CreateGameButtonAction() {
		// Closes first, then raises the request for whoever subscribed.
		Close();
		
		OnCreateGameRequest();
	}

	/// <summary>
	/// Join game button action.
	/// </summary>
	public void JoinToGameButtonAction() {
		// Same order for the join request.
		Close();

		OnJoinToGameRequest();
	}

}
