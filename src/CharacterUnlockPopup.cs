using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides structure and functionality for character unlocking popup (the one for unlocking
/// superhero characters).
/// </summary>
public class CharacterUnlockPopup : Popup {
	
	public int CharacterIdentifier {
		get {
			return characterIdentifier;
		}
		set {
			characterIdentifier = value;
		}
	}


	/// <summary>
	/// A reference button used for purchases in real world money.
	/// </summary>
	[SerializeField]
	private Button realBuyButton;
	/// <summary>
	/// A reference to a button used to purchase using in-game gems.
	/// </summary>
	[SerializeField]
	private Button inGameBuyButton;


	/// <summary>
	/// The character identifier.
	/// </summary>
	private int characterIdentifier;



	protected override void Awake() {
		base.Awake();

		// Gem purchase needs 750 gems, checked once when the popup is created.
		inGameBuyButton.interactable = Singleton<GameManager>.Instance.PersistentData.gems >= 750;

		Singleton<PurchaseManager>.Instance.OnSuperheroPurchased += OnSuperheroPurchased;
		// Re-enabled here because a real-money purchase disables it until the popup closes.
		closeButton.interactable = true;
	}

	private void OnDestroy() {
		Singleton<PurchaseManager>.Instance.OnSuperheroPurchased -= OnSuperheroPurchased;
	}

	
	/// <summary>
	/// Called for every completed superhero purchase while this popup exists, unlocking the current
	/// identifier.
	/// </summary>
	private void OnSuperheroPurchased() {
		UnlockCharacter(characterIdentifier);

		realBuyButton.interactable = false;
		// Both buttons are locked during the one-second delay so the purchase cannot be repeated
		// or the popup closed early.
		closeButton.interactable = false;

		StartCoroutine( CloseInTime(1f) );
	}

	public void InGameBuyAction() {
		// The 750 gems are deducted here, then the unlock is saved inside UnlockCharacter.
		Singleton<GameManager>.Instance.PersistentData.gems -= 750;

		UnlockCharacter(characterIdentifier);

		Close();
	}

	public void RealBuyAction() {
		Singleton<PurchaseManager>.Instance.Purchase_SUPERHERO();
	}


	private void UnlockCharacter(int characterIdentifier) {
		// Unlock is saved immediately and the upper bar refreshed so the new gem count and unlock
		// show at once.
		Singleton<GameManager>.Instance.PersistentData.UnlockCharacter(characterIdentifier, 0);

		PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
		
		Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
	}


	private IEnumerator CloseInTime(float time) {
		yield return new WaitForSeconds(time);

		Close();
	}


}
