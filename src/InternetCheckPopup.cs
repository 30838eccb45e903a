using UnityEngine;

/// <summary>
/// Provides structure and functionality for "No internet - retry?" popup.
/// </summary>
public class InternetCheckPopup : Popup {

	/// <summary>
	/// Retry internet connection button action, if the connection is established, the popup is closed.
	/// </summary>
	public void RetryButtonAction() {
		// Stays open while the device reports no network; any reachability closes it.
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			Close();
		}
	}

}
