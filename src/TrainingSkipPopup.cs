/*
 * Popup that offers two ways to shorten training: a full skip paid with gems, or a partial skip
 * earned by watching a rewarded video. The full skip spends 500 gems, shortens training by 144 and
 * saves, and a video reward tagged "training" shortens it by 30.
 */
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrainingSkipPopup : Popup
{
    // ------------------------------------------------------------------------
    // CONTEXT:
    // ------------------------------------------------------------------------

    [SerializeField] private Button skipFullButton;

    private readonly int trainingSkipCost = 500;

    // ------------------------------------------------------------------------
    // UNITY MESSAGES:
    // ------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        // Checked once on wake: with 500 or more gems the full-skip button is enabled, while 499
        // leaves it disabled.
        this.skipFullButton.interactable = GameManager.Instance.PersistentData.gems >= this.trainingSkipCost;

        // Removed again in OnDestroy, so the ads manager stops calling this popup once it is gone.
        GameManager.Instance.AdsManager.OnRewardFromVideoReceive += OnRewardFromVideoReceived;
    }

    private void OnDestroy()
    {
        GameManager.Instance.AdsManager.OnRewardFromVideoReceive -= OnRewardFromVideoReceived;
    }

    // ------------------------------------------------------------------------
    // USER ACTIONS:
    // ------------------------------------------------------------------------

    public void SkipPartialButtonAction()
    {
        GameManager.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("training");
    }

    public void SkipFullRequestAction()
    {
        GameManager.Instance.PersistentData.gems -= this.trainingSkipCost;
        GameManager.Instance.PersistentData.DecreaseTrainingTime(144f);
        PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(GameManager.Instance.PersistentData);
        Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        Close();
    }

    private void OnRewardFromVideoReceived(string rewardIdentifier)
    {
        // Rewards for other identifiers are ignored, and the match ignores case.
        if (rewardIdentifier.EqualsIgnoreCase("training"))
        {
            GameManager.Instance.PersistentData.DecreaseTrainingTime(30f);
            Close();
        }
    }

}
