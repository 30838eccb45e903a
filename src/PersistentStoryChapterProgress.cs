using System;

/// <summary>
/// Saved progress of one story chapter.
/// </summary>
[Serializable]
public class PersistentStoryChapterProgress
{
  public int identifier;
  public bool isCompleted;
  public float completionRatio;
}
