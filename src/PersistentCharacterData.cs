using System;

/// <summary>
/// Saved progress of one unlocked character.
/// </summary>
[Serializable]
public class PersistentCharacterData
{
  public int identifier;
  public int level;
  public int experiencePoints;

  public PersistentCharacterData(int identifier)
  {
    this.identifier = identifier;
  }
}
