/*
 * Lets the player watch a rewarded video to get a missing item. GoToShopButtonAction asks for a
 * video under RewardId, and the handler subscribed in Awake answers the reward. For "heal" it adds
 * a life capsule, for "revive" a plutonium capsule, and in both cases it saves the persistent data
 * and closes the popup. Any other identifier is ignored and leaves the popup open.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Extensions.System;

/// <summary>
/// Provides structure and basic funcitonality to "insufficient items" popup.
/// </summary>
public class NoItemsPopup : Popup {

	public event Action OnGoToShopPress = () => {};


	public string CaptionText {
		get {
			return caption.text;
		}
		set {
			caption.text = value;
		}
	}

	public string RewardId {
		get {
			return rewardId;
		}
		set {
			rewardId = value;
		}
	}


	[SerializeField]
	private TMPro.TextMeshProUGUI caption;


	private string rewardId;



	protected override void Awake() {
		base.Awake();

		Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive += AdsManager_OnRewardFromVideoReceive;
	}

	private void OnDestroy() {
		// The handler is removed only while a GameManager instance is still reported, so teardown
		// after the manager is gone skips the unsubscribe.
		if (Singleton<GameManager>.Instance != null) {
			Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive -= AdsManager_OnRewardFromVideoReceive;
		}
	}

	private void AdsManager_OnRewardFromVideoReceive(string rewardIdentifier) {
		if (rewardIdentifier.EqualsIgnoreCase("heal")) {
			Singleton<GameManager>.Instance.PersistentData.lifeCapsules++;

			PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
		
			Close();
		} else if (rewardIdentifier.EqualsIgnoreCase("revive")) {
			Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules++;

			PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
			
			Close();
		}
	}

	/// <summary>
	/// Holds action for watching a video in order to get required items.
	/// </summary>
	public void GoToShopButtonAction() {
		// RewardId must be set first, because this is the identifier the reward handler later
		// compares, ignoring case.
		Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy(rewardId);
	}

}
