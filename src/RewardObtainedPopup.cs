/*
 * Displays a set of rewards and grants it when the popup closes. ShowRewardSet shows each group
 * only for a positive count, writes the counts into the texts and stores them. ClosingAction runs
 * on every Close, whether reached through accept or the close button. It adds the stored amounts
 * to persistent data, refreshes the upper bar and saves.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardObtainedPopup : Popup
{
	#region Fields

	[SerializeField] private GameObject energyGroup;
	[SerializeField] private GameObject gemGroup;
	[SerializeField] private GameObject plutoniumGroup;
	[SerializeField] private GameObject healthGroup;

	[SerializeField] private TextMeshProUGUI energyText;
	[SerializeField] private TextMeshProUGUI gemText;
	[SerializeField] private TextMeshProUGUI plutoniumText;
	[SerializeField] private TextMeshProUGUI healthText;

	private int energyAmount;
	private int gemAmount;
	private int puAmount;
	private int healthAmount;

	#endregion

	#region Methods

	public void ShowRewardSet(RewardSet rewardSet)
	{
		this.energyGroup.SetActive(rewardSet.EnergyCount > 0);
		// Each text is filled even when its group is hidden, so a zero count is simply not
		// visible.
		this.energyText.text = string.Format("{0}", rewardSet.EnergyCount);

		this.gemGroup.SetActive(rewardSet.GemCount > 0);
		this.gemText.text = string.Format("{0}", rewardSet.GemCount);

		this.plutoniumGroup.SetActive(rewardSet.PlutoniumCapsuleCount > 0);
		this.plutoniumText.text = string.Format("{0}", rewardSet.PlutoniumCapsuleCount);

		this.healthGroup.SetActive(rewardSet.LifeCapsuleCount > 0);
		this.healthText.text = string.Format("{0}", rewardSet.LifeCapsuleCount);

		this.energyAmount = rewardSet.EnergyCount;
		this.gemAmount = rewardSet.GemCount;
		this.puAmount = rewardSet.PlutoniumCapsuleCount;
		this.healthAmount = rewardSet.LifeCapsuleCount;
	}

	protected override void ClosingAction()
	{
		// Keeps the base behaviour of reactivating the CF2-Canvas object.
		base.ClosingAction();

		// Energy goes through RechargeEnergy and only when positive, while the other three amounts
		// are added directly. If ShowRewardSet was never called, all stored amounts are zero and
		// closing grants nothing.
		if (energyAmount > 0)
		{
			Singleton<GameManager>.Instance.PersistentData.RechargeEnergy(energyAmount);
		}

		Singleton<GameManager>.Instance.PersistentData.gems += gemAmount;
		Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules += puAmount;
		Singleton<GameManager>.Instance.PersistentData.lifeCapsules += healthAmount;

		Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
		PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
	}

	#endregion
}
