using UnityEngine;
using System;

/// <summary>
/// Provides structure and functionality for "identity mode selection" popup, used for
/// "Cloud Save", "Local Save" options on game start.
/// </summary>
public class IdentityModePopup : Popup {

	/// <summary>
	/// Local save/load mode option button action callback.
	/// </summary>
	public event Action OnLocalModeRequest = () => {};
	/// <summary>
	/// Cloud save/load mode option button action callback.
	/// </summary>
	public event Action OnCloudModeRequest = () => {};



	/// <summary>
	/// Local save/load mode option button action.
	/// </summary>
	public void LocalModeButtonAction() {
		// Closes before raising the request, so handlers can open another popup without this one
		// in the way.
		Close();
		
		OnLocalModeRequest();
	}

	/// <summary>
	/// Cloud save/load mode option button action.
	/// </summary>
	public void CloudModeButtonAction() {
		Close();

		OnCloudModeRequest();
	}

}
