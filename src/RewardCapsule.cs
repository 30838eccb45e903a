using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A capsule of rewards, opened one item at a time by the <see cref="RewardCapsulePopup"/>. The
/// generators fill it at random for the shop and the daily reward.
/// </summary>
public class RewardCapsule : IEnumerable<RewardCapsuleItem>
{
    private readonly List<RewardCapsuleItem> items = new List<RewardCapsuleItem>();

    #region Generators

    /// <summary>
    /// Shop capsule of 200 gems: three items (energy, heal or plutonium capsules).
    /// </summary>
    public static RewardCapsule GenerateItemCapsule()
    {
        RewardCapsule capsule = new RewardCapsule();

        for (int i = 0; i < 3; i++)
        {
            capsule.AddRandomItem();
        }

        return capsule;
    }

    /// <summary>
    /// Shop capsule of 500 gems: a random character of level 1 or 2, and one item.
    /// </summary>
    public static RewardCapsule GenerateRegularHeroCapsule()
    {
        RewardCapsule capsule = new RewardCapsule();
        capsule.Add(RewardCapsuleItemType.RandomCharacter, Random.Range(1, 3));
        capsule.AddRandomItem();

        return capsule;
    }

    /// <summary>
    /// Shop capsule of 1500 gems: a random character of level 3 or 4, and two items.
    /// </summary>
    public static RewardCapsule GenerateSpecialHeroCapsule()
    {
        RewardCapsule capsule = new RewardCapsule();
        capsule.Add(RewardCapsuleItemType.RandomCharacter, Random.Range(3, 5));
        capsule.AddRandomItem();
        capsule.AddRandomItem();

        return capsule;
    }

    /// <summary>
    /// One of the first two daily capsules: 20 to 50 gems, or one item.
    /// </summary>
    public static RewardCapsule GenerateDailyRewardCapsule()
    {
        RewardCapsule capsule = new RewardCapsule();

        if (Random.Range(0, 2) == 0)
        {
            capsule.Add(RewardCapsuleItemType.Gem, Random.Range(2, 6) * 10);
        }
        else
        {
            capsule.AddRandomItem();
        }

        return capsule;
    }

    /// <summary>
    /// The last daily capsule: 100 gems and one item.
    /// </summary>
    public static RewardCapsule GenerateDailyRewardCapsuleLast()
    {
        RewardCapsule capsule = new RewardCapsule();
        capsule.Add(RewardCapsuleItemType.Gem, 100);
        capsule.AddRandomItem();

        return capsule;
    }

    #endregion

    /// <summary>
    /// Adds 2 to 5 energy, one or two heal capsules, or one plutonium capsule.
    /// </summary>
    private void AddRandomItem()
    {
        switch (Random.Range(0, 3))
        {
            case 0:
                Add(RewardCapsuleItemType.EnergyCapsule, Random.Range(2, 6));
                break;
            case 1:
                Add(RewardCapsuleItemType.HealCpasule, Random.Range(1, 3));
                break;
            default:
                Add(RewardCapsuleItemType.PlutoniumCapsule, 1);
                break;
        }
    }

    private void Add(RewardCapsuleItemType itemType, int itemAmount)
    {
        items.Add(new RewardCapsuleItem(itemType, itemAmount));
    }

    /// <inheritdoc/>
    public IEnumerator<RewardCapsuleItem> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
