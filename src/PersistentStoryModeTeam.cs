using System;

/// <summary>
/// Saved story mode team: its members' identifiers and health ratios, in the same order.
/// </summary>
[Serializable]
public class PersistentStoryModeTeam
{
  public int[] memberIdentifiers = new int[0];
  public float[] memberHealthRatios = new float[0];
}
