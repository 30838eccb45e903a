using System;
using Extensions.System;
using UnityEngine;

/// <summary>
/// Class containing all the data describing the rewards of finishing a chapter mode section.
/// </summary>
[Serializable]
public class RewardSet
{
  // Chapter rewards.
  [SerializeField]
  private int energyCount;
  [SerializeField]
  private int gemCount;
  [SerializeField]
  private int plutoniumCapsuleCount;
  [SerializeField]
  private int lifeCapsuleCount;

  // Character selected reward, if used.
  [SerializeField]
  private string rewardHeroString;


  /// <summary>
  /// Each setter runs its value through ClampToPositive before storing it.
  /// </summary>
  public int GemCount
  {
    get
    {
      return this.gemCount;
    }
    set
    {
      // Only these setters clamp. Values entered in the inspector go straight into the fields and
      // are read back unchanged.
      this.gemCount = value.ClampToPositive();
    }
  }

  public int PlutoniumCapsuleCount
  {
    get
    {
      return this.plutoniumCapsuleCount;
    }
    set
    {
      this.plutoniumCapsuleCount = value.ClampToPositive();
    }
  }

  public int LifeCapsuleCount
  {
    get
    {
      return this.lifeCapsuleCount;
    }
    set
    {
      this.lifeCapsuleCount = value.ClampToPositive();
    }
  }

  public int EnergyCount
  {
    get
    {
      return this.energyCount;
    }
    set
    {
      this.energyCount = value.ClampToPositive();
    }
  }
  
}
