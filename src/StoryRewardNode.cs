using UnityEngine;

/// <summary>
/// Node with rewards.
/// </summary>
public sealed class StoryRewardNode : StoryNode
{
    /// <summary>
    /// Initialized so RewardSet is never null on a newly added component.
    /// </summary>
    [SerializeField]
    private RewardSet rewardSet = new RewardSet();

    /// <summary>
    /// Gets the story node reward.
    /// </summary>
    public RewardSet RewardSet
    {
        get { return this.rewardSet; }
    }
}
