/*
 * When clicked, the button shows its assigned reward set in a popup, records its reward node
 * identifier among the collected story rewards, saves the persistent data and hides itself.
 * Callers must set RewardSet and RewardNodeIdentifier before the player can click it, because
 * GiveReward reads both fields at click time.
 */
using PriledexSystem;
using UnityEngine;
using UnityEngine.UI;
using Extensions.System;

public class StoryRewardButton : MonoBehaviour
{
    [SerializeField] private Button button;

    private RewardSet rewardSet;
    private int rewardNodeIdentifier;

    public bool Interactable { get { return button.interactable; }
        set { button.interactable = value; } }

    public int RewardNodeIdentifier
    {
        get
        {
            return rewardNodeIdentifier;
        }

        set
        {
            rewardNodeIdentifier = value;
        }
    }

    public RewardSet RewardSet
    {
        get
        {
            return rewardSet;
        }

        set
        {
            rewardSet = value;
        }
    }

    private void Awake()
    {
        // The click handler is registered once, when the component awakes.
        button.onClick.AddListener(GiveReward);
    }

    private void GiveReward()
    {
        RewardObtainedPopup popup = Singleton<PopupManager>.Instance.ShowPopup<RewardObtainedPopup>();
        popup.ShowRewardSet(rewardSet);
        // The collection returned by AppendUniqueAndReturn is stored back into the field, so the
        // persistent data holds whatever that call returns.
        Singleton<GameManager>.Instance.PersistentData.collectedStoryRewards = Singleton<GameManager>.Instance.PersistentData.collectedStoryRewards.AppendUniqueAndReturn(rewardNodeIdentifier);
        // The save runs after the identifier is recorded, so the stored data includes this reward.
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        // Deactivating the object hides the button so it cannot be clicked again.
        gameObject.SetActive(false);
    }
}
