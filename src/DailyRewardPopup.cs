using UnityEngine;
using Extensions.System;

/// <summary>
/// Provides structure and functionality for "daily reward" popup, providing 3 capsules in grid
/// with a "video ad" button for receiving an extra life capsule.
/// </summary>
public class DailyRewardPopup : Popup {

	/// <summary>
	/// A canvas group holding all three of the capsule buttons.
	/// </summary>
	[SerializeField]
	private CanvasGroup rewardCapsuleGroup;

	/// <summary>
	/// The video ad button object.
	/// </summary>
	[SerializeField]
	private GameObject videoButton;


	/// <summary>
	/// All daily reward capsules.
	/// </summary>
	private RewardCapsule[] dailyRewardCapsules;

	/// <summary>
	/// Amount of rewards received so far.
	/// </summary>
	private int receivedRewards;



	/// <summary>
	/// Two regular capsules and a distinct last one are generated each time the popup is created.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive += OnRewardFromVideoReceived;

		dailyRewardCapsules = new RewardCapsule[3];
		dailyRewardCapsules[0] = RewardCapsule.GenerateDailyRewardCapsule();
		dailyRewardCapsules[1] = RewardCapsule.GenerateDailyRewardCapsule();
		dailyRewardCapsules[2] = RewardCapsule.GenerateDailyRewardCapsuleLast();
	}

	private void OnDestroy() {
		Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive -= OnRewardFromVideoReceived;
	}

	/// <summary>
	/// Starts the popup for revealing specific capsule item.
	/// </summary>
	/// <param name="capsuleIndex">Capsule index in range [0, 2] inclusive.</param>
	public void CapsuleButtonAction(int capsuleIndex) {
		// The tapped index is not used; capsules are handed out in order by receivedRewards.
		var rewardPopup = Singleton<PopupManager>.Instance.ShowPopup<RewardCapsulePopup>();
		rewardPopup.RewardCapsule = dailyRewardCapsules[receivedRewards];
		rewardPopup.OnPopupClose += OnCurrentRewardPopupClosed;
	}

	/// <summary>
	/// Tapjoy video ad reward button action.
	/// </summary>
	public void VideoButtonAction() {
		Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("dailyreward");
	}



	/// <summary>
	/// After each of the first two rewards the capsules are blocked until a rewarded video is
	/// watched; the third closes the popup.
	/// </summary>
	private void OnCurrentRewardPopupClosed() {
		receivedRewards++;

		if (receivedRewards < 3) {
			rewardCapsuleGroup.blocksRaycasts = false;
			videoButton.SetActive(true);
		} else {
			Close();
		}
	}

	private void OnRewardFromVideoReceived(string rewardIdentifier) {
		// Only the "dailyreward" video unlocks the next capsule; other reward identifiers are
		// ignored.
		if (rewardIdentifier.EqualsIgnoreCase("dailyreward")) {
			rewardCapsuleGroup.blocksRaycasts = true;
			videoButton.SetActive(false);
		}
	}


}
