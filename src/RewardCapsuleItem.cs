/// <summary>
/// One reward inside a <see cref="RewardCapsule"/>.
/// </summary>
public class RewardCapsuleItem
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RewardCapsuleItem"/> class.
    /// </summary>
    /// <param name="itemType">What the item gives.</param>
    /// <param name="itemAmount">How many, or the level of a character.</param>
    public RewardCapsuleItem(RewardCapsuleItemType itemType, int itemAmount)
    {
        ItemType = itemType;
        ItemAmount = itemAmount;
    }

    /// <summary>
    /// Gets what the item gives.
    /// </summary>
    public RewardCapsuleItemType ItemType { get; private set; }

    /// <summary>
    /// Gets how many the item gives; for <see cref="RewardCapsuleItemType.RandomCharacter"/>, the
    /// character's level.
    /// </summary>
    public int ItemAmount { get; private set; }
}
