/// <summary>
/// What a <see cref="RewardCapsuleItem"/> gives.
/// </summary>
public enum RewardCapsuleItemType
{
    /// <summary>A random character, at the level given by the item's amount.</summary>
    RandomCharacter,
    Gem,
    EnergyCapsule,
    HealCpasule,
    PlutoniumCapsule
}
