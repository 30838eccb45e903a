using UnityEngine;
using Extensions.System;

/// <summary>
/// Provides structure and functionality for "insufficient energy" popup, giving the option to
/// watch a tapjoy video ad to get energy.
/// </summary>
public class InsufficientEnergyPopup : Popup {

	protected override void Awake() {
		base.Awake();

		// Subscribed for the popup's lifetime and removed in OnDestroy.
		Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive += OnRewardFromVideoReceived;
	}

	private void OnDestroy() {
		Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive -= OnRewardFromVideoReceived;
	}

	/// <summary>
	/// Shows a tapjoy reward video ad with identifier "energyFromPopup".
	/// </summary>
	public void VideoButtonAction() {
		Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("energyFromPopup");
	}

	private void OnRewardFromVideoReceived(string rewardIdentifier) {
		// Energy is added and saved before closing so the reward persists even if the popup is
		// torn down.
		if (rewardIdentifier.EqualsIgnoreCase("energyFromPopup")) {
			// Recognized as energy from popup, reward from video is given immediately
			Singleton<GameManager>.Instance.PersistentData.RechargeEnergy(2);
			PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);

			Close();
		}
	}


}
