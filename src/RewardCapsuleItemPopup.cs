/*
 * Shows one reward from a capsule and grants it only when the player accepts. ObtainRewardItem
 * makes one of three display groups visible by item type: character, gem, or a general item with
 * an icon. For a character reward it draws a random character identifier and uses the item amount
 * as its level. It then subscribes GiveReward to OnPopupAccept. GiveReward updates persistent
 * data, saves it, refreshes the upper bar and closes the popup.
 */
using Extensions.System;
using Extensions.System.Colections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardCapsuleItemPopup : Popup
{
	#region Fields

	[SerializeField] private Sprite energyIcon;
	[SerializeField] private Sprite healIcon;
	[SerializeField] private Sprite plutoniumIcon;

	[SerializeField] private CharacterButton characterButton;
	[SerializeField] private GameObject rewardItemGroup;
    [SerializeField] private GameObject gemGroup;
	[SerializeField] private TextMeshProUGUI generalRewardAmount;
	[SerializeField] private Image generalRewardIcon;
    [SerializeField] private TextMeshProUGUI gemRewardAmount;

	private RewardCapsuleItem rewardCapsuleItem;

	private int rewardedCharacterIdentifier; // Only applied in the case of getting a new character
	private int rewardedCharacterLevel; // Only applied in the case of getting a new character

	#endregion

	#region Methods

	public void ObtainRewardItem(RewardCapsuleItem rewardCapsuleItem)
	{
		this.rewardCapsuleItem = rewardCapsuleItem;

		characterButton.gameObject.SetActive(rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter);
		rewardItemGroup.SetActive((rewardCapsuleItem.ItemType != RewardCapsuleItemType.RandomCharacter) && (rewardCapsuleItem.ItemType != RewardCapsuleItemType.Gem));    // Only set the item group active if the type is neither character nor gem
        gemGroup.SetActive((rewardCapsuleItem.ItemType == RewardCapsuleItemType.Gem));	// Only set the gem group active if the type is gem

        if (rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter)
		{
			// Get a random character:
			this.rewardedCharacterIdentifier = Singleton<GameManager>.Instance.CharacterManager.GetAllIdentifiers().RandomItem();
			// For character rewards ItemAmount is treated as a level rather than a count.
			this.rewardedCharacterLevel = rewardCapsuleItem.ItemAmount;

			// Get the data of the character by its identifier:
			GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(this.rewardedCharacterIdentifier);

			// Show the character's art:
			this.characterButton.CharacterSprite = character.Portrait;
			this.characterButton.SetLevel(this.rewardedCharacterLevel);

			characterButton.IsResponsive = false;
		}
        else if(rewardCapsuleItem.ItemType == RewardCapsuleItemType.Gem)
        {
            this.gemRewardAmount.text = rewardCapsuleItem.ItemAmount.ToString();
        }else
		{
			this.generalRewardAmount.text = rewardCapsuleItem.ItemAmount.ToString();

			// Types not listed here keep the prefab's icon but still show the amount.
			switch (rewardCapsuleItem.ItemType)
			{
				case RewardCapsuleItemType.EnergyCapsule:
					this.generalRewardIcon.sprite = energyIcon;
					break;

				case RewardCapsuleItemType.HealCpasule:
					this.generalRewardIcon.sprite = healIcon;
					break;

				case RewardCapsuleItemType.PlutoniumCapsule:
					this.generalRewardIcon.sprite = plutoniumIcon;
					break;
			}
		}

		// Each call adds one more subscription, so calling this twice on one instance would run
		// GiveReward twice on a single accept.
		this.OnPopupAccept += GiveReward;
	}

	private void GiveReward()
	{
		// NOTE: We gave the reward only once after accept has been pressed (NOT in any other event)
		if (this.rewardCapsuleItem.ItemType == RewardCapsuleItemType.RandomCharacter)
		{
			// Check if the character is already unlocked:
			bool justUnlocked = Singleton<GameManager>.Instance.PersistentData.UnlockCharacter(this.rewardedCharacterIdentifier, this.rewardedCharacterLevel);

			// When UnlockCharacter returns true, no further character handling happens in this
			// method.
			if (!justUnlocked)
			{
				// Check if character is already at max level
				if (Singleton<GameManager>.Instance.CharacterManager.GetCharacter(this.rewardedCharacterIdentifier).Level == 5)
				{
					// The gem payout depends on the rewarded level: 1 gives 200, 2 gives 400, 3
					// gives 800, 4 gives 1200, 5 gives 1600, and any other level gives 100. For
					// example, a level-3 duplicate shows 800 in the caption and adds 800 gems.
					int value = 100;
					if (this.rewardedCharacterLevel == 1)
					{
						value = 200;
					}
					if (this.rewardedCharacterLevel == 2)
					{
						value = 400;
					}
					if (this.rewardedCharacterLevel == 3)
					{
						value = 800;
					}
					if (this.rewardedCharacterLevel == 4)
					{
						value = 1200;
					}
					if (this.rewardedCharacterLevel == 5)
					{
						value = 1600;
					}

					MessageBoxPopup popup = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
					popup.TitleText = Localization.GetStringFormatted("Popup.RepeatedHero.Title");
					popup.CaptionText = Localization.GetStringFormatted("Popup.RepeatedHero.Caption", value);

					Singleton<GameManager>.Instance.PersistentData.gems += value;
				}
				else
				{
					// Already obtained, Level it up
					foreach (PersistentCharacterData persistentCharData in Singleton<GameManager>.Instance.PersistentData.unlockedCharacters)
					{
						if (persistentCharData.identifier == this.rewardedCharacterIdentifier)
						{
							// Levels add up and are clamped to 0 to 5. For example, a current
							// level of 4 plus a rewarded 3 gives 7, which is stored as 5.
							persistentCharData.level = (persistentCharData.level + this.rewardedCharacterLevel).ClampTo(0, 5);
						}
					}
				}

				PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
			}
		}
		else
		{
			// The character type never reaches this switch. Types without a case add nothing but
			// are still saved, and the popup still closes.
			switch (rewardCapsuleItem.ItemType)
			{
				case RewardCapsuleItemType.EnergyCapsule:
					Singleton<GameManager>.Instance.PersistentData.currentEnergy += rewardCapsuleItem.ItemAmount;
					break;

                case RewardCapsuleItemType.Gem:
					Singleton<GameManager>.Instance.PersistentData.gems += rewardCapsuleItem.ItemAmount;
					break;

				case RewardCapsuleItemType.HealCpasule:
					Singleton<GameManager>.Instance.PersistentData.lifeCapsules += rewardCapsuleItem.ItemAmount;
					break;

				case RewardCapsuleItemType.PlutoniumCapsule:
					Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules += rewardCapsuleItem.ItemAmount;
					break;
			}
		}

		PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);

		Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();

		// Closing here destroys the popup after a short delay, which is what lets
		// RewardCapsulePopup's wait loop move on to the next item.
		Close();
	}

	#endregion
}
