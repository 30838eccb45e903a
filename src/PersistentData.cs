/*
 * Holds the player's saved state as a serializable object: settings, currencies, energy, unlocked
 * fighters with level and experience, the training timer and story progress. The constructor gives
 * a new profile its starting values. The methods look up and update these arrays, and when an
 * entry is added the array is replaced with the result of AppendAndReturn or
 * AppendUniqueAndReturn. Timestamps are Unix milliseconds built with ToUnixMillisecs.
 */
using System;
using Extensions.System;
using UnityEngine;

[Serializable]
public class PersistentData
{
  public string testData;
  public string language;
  public bool musicOn;
  public bool soundOn;
  public bool rateMeUsed;
  public int gems;
  public int lifeCapsules;
  public int plutoniumCapsules;
  public int currentEnergy;
  public int secondsToRechargeEnergy;
  public long timestampLast;
  public long timestampOfLastDailyReward;
  public PersistentCharacterData[] unlockedCharacters;
  public int trainingCharacterIdentifier;
  public long timestampToCompleteTraining;
  public int previousChapterIdentifier;
  public int currentChapterIdentifier;
  public int[] currentChapterTraversedNodes;
  public PersistentStoryModeTeam currentChapterTeam;
  public PersistentStoryChapterProgress[] chapterProgresses;
  public int[] collectedStoryRewards;
  public int prestige;
  public bool realPurchaseMade;
  /// <summary>
  /// Sized to 5 entries by its field initializer, which runs before the constructor body.
  /// </summary>
  public bool[] achievements = new bool[5];

  public PersistentData()
  {
    language = "en";
    musicOn = true;
    soundOn = true;
    gems = 0;
    lifeCapsules = 0;
    plutoniumCapsules = 0;
    // A new profile starts with 10 energy and secondsToRechargeEnergy at 0, so the first
    // EnergyTick already adds a point and sets the countdown to 599.
    currentEnergy = 10;
    timestampLast = DateTimeExtensions.ToUnixMillisecs(DateTime.UtcNow);
    // The last daily reward is dated at a fixed past time rather than the current time.
    timestampOfLastDailyReward = DateTimeExtensions.ToUnixMillisecs(new DateTime(2000, 1, 1));
    unlockedCharacters = new PersistentCharacterData[]{
      // Starting characters
      new PersistentCharacterData(1),
      new PersistentCharacterData(17),
      new PersistentCharacterData(19)};
    // -1 means no fighter is training; StartTraining checks for a negative value.
    trainingCharacterIdentifier = -1;
    timestampToCompleteTraining = 0;
    // -1 means no chapter is in progress; ReportChapterCompletion resets it to this.
    currentChapterIdentifier = -1;
    // Empty arrays rather than null let the foreach lookups below run over nothing and return
    // their default results.
    currentChapterTraversedNodes = new int[] { };
    currentChapterTeam = new PersistentStoryModeTeam();
    chapterProgresses = new PersistentStoryChapterProgress[] { };
    collectedStoryRewards = new int[] { };
    realPurchaseMade = false;
    prestige = 0;
  }


  #region Story mode
  internal float ChapterCompletionRatio(int chapterIdentifier)
  {
    // Scans linearly and takes the first entry with a matching identifier; an unknown chapter
    // gives 0.
    foreach (var progress in chapterProgresses)
    {
      if (progress.identifier == chapterIdentifier)
      {
        return progress.completionRatio;
      }
    }

    return 0;
  }

  internal bool IsChapterCompleted(int chapterIdentifier)
  {
    foreach (var progress in chapterProgresses)
    {
      if (progress.identifier == chapterIdentifier)
      {
        return progress.isCompleted;
      }
    }

    return false;
  }

  internal void ReportChapterCompletion(int chapterIdentifier, float chapterCompletionRatio)
  {
    // The chapter that was in progress becomes the previous one, whatever identifier is reported.
    previousChapterIdentifier = currentChapterIdentifier;
    currentChapterIdentifier = -1;

    // An existing entry is updated in place with the given ratio. Only a chapter with no entry yet
    // is appended as a new completed entry.
    for (int i = 0; i < chapterProgresses.Length; i++)
    {
      if (chapterProgresses[i].identifier == chapterIdentifier)
      {
        chapterProgresses[i].isCompleted = true;
        chapterProgresses[i].completionRatio = chapterCompletionRatio;

        return;
      }
    }

    chapterProgresses = chapterProgresses.AppendAndReturn(new PersistentStoryChapterProgress{
      identifier = chapterIdentifier,
      isCompleted = true,
      completionRatio = chapterCompletionRatio
    });
  }

  internal int CompletedChapterCount()
  {
    int count = 0;

    foreach (var chapter in chapterProgresses)
    {
      if (chapter.isCompleted)
      {
        count++;
      }
    }

    return count;
  }

  public void AddTraversedStoryNode(int nodeIdentifier)
  {
    currentChapterTraversedNodes = currentChapterTraversedNodes.AppendUniqueAndReturn(nodeIdentifier);
  }

  public bool IsStoryNodeTraversed(int nodeIdentifier)
  {
    foreach (var identifier in currentChapterTraversedNodes)
    {
      if (identifier == nodeIdentifier)
      {
        return true;
      }
    }

    return false;
  }

  public bool IsStoryRewardCollected(int rewardNodeIdentifier)
  {
    foreach (var identifier in collectedStoryRewards)
    {
      if (identifier == rewardNodeIdentifier)
      {
        return true;
      }
    }

    return false;
  }
  #endregion


  #region New character manangement
  internal bool IsCharacterUnlocked(int identifier)
  {
    foreach(var character in unlockedCharacters)
    {
      if (character.identifier == identifier)
      {
        return true;
      }
    }

    return false;
  }

  internal bool UnlockCharacter(int identifier, int stars)
  {
    // Returns false without changes when the fighter is already unlocked. Otherwise the stars
    // value becomes the starting level, which PromoteCharacters reads.
    foreach (var unlockedCharacter in unlockedCharacters)
    {
      if (unlockedCharacter.identifier == identifier)
      {
        return false;
      }
    }

    // Add character to list
    var newCharacter = new PersistentCharacterData(identifier);
    newCharacter.level = stars;

    unlockedCharacters = unlockedCharacters.AppendAndReturn(newCharacter);

    return true;
  }

  internal PersistentCharacterData GetCharacterData(int identifier)
  {
    foreach(var character in unlockedCharacters)
    {
      if (character.identifier == identifier)
      {
        return character;
      }
    }

    // null means the fighter is not unlocked; callers must check before using the result.
    return null;
  }

  internal void AddExperiencePoints(int characterIdentifier, int experiencePoints)
  {
    for (int i = 0; i < unlockedCharacters.Length; i++)
    {
      if (unlockedCharacters[i].identifier == characterIdentifier)
      {
        // Only the first matching fighter is updated; points for a fighter that is not unlocked
        // are dropped.
        unlockedCharacters[i].experiencePoints = unlockedCharacters[i].experiencePoints + experiencePoints.ClampToPositive();

        break;
      }
    }
  }

  internal System.Collections.Generic.IEnumerable<int> PromoteCharacters()
  {
    var promotedCharacters = new System.Collections.Generic.List<int>();
    for (int i = 0; i < unlockedCharacters.Length; i++)
    {
      int requiredEP;

      switch (unlockedCharacters[i].level)
      {
        case 0:
          requiredEP = 500;
          break;
        case 1:
          requiredEP = 1500;
          break;
        case 2:
          requiredEP = 5000;
          break;
        case 3:
          requiredEP = 12500;
          break;
        case 4:
          requiredEP = 50000;
          break;
        default:
          // Levels above 4 or below 0 fall here, so promotion needs exactly int.MaxValue points;
          // UnlockCharacter can set such a level from its stars.
          requiredEP = int.MaxValue;
          break;
      }

      // A fighter rises at most one level per call, and its points reset to 0 with any surplus.
      // For example, level 1 with 1600 points becomes level 2 with 0 points, not 100.
      if (unlockedCharacters[i].experiencePoints >= requiredEP)
      {
        unlockedCharacters[i].level += 1;
        unlockedCharacters[i].experiencePoints = 0;

        promotedCharacters.Add(unlockedCharacters[i].identifier);
      }
    }

    // Holds the identifiers promoted in this call; it is empty when none qualified.
    return promotedCharacters;
  }

  internal void StartTraining(int characterIdentifier, DateTime currentDateTime)
  {
    // A call while another fighter trains is ignored, and the running timer stays as it is.
    if (trainingCharacterIdentifier < 0)
    {
      trainingCharacterIdentifier = characterIdentifier;
      // Hardcoded training time: 2 hours
      timestampToCompleteTraining = currentDateTime.AddHours(2).ToUnixMillisecs();
    }
  }

  internal TimeSpan RemainingTrainingTime(DateTime currentDateTime)
  {
    // Once the completion time has passed the difference is negative, so the returned TimeSpan is
    // negative too.
    var msRemainingForTraining = timestampToCompleteTraining - currentDateTime.ToUnixMillisecs();

    return TimeSpan.FromMilliseconds(msRemainingForTraining);
  }

  internal void DecreaseTrainingTime(float minutes)
  {
    // Minutes become milliseconds through the factor 60000, e.g. 1.5 minutes moves completion
    // 90000 ms earlier, possibly into the past.
    timestampToCompleteTraining -= Mathf.RoundToInt(minutes * 60000);
  }
  #endregion


  #region Energy
  public void RechargeEnergy(int energy)
  {
    // The amount passes ClampToPositive first, and ClampTo then holds the total to 0..25: 10 plus
    // 30 gives 25.
    currentEnergy += energy.ClampToPositive();
    currentEnergy = currentEnergy.ClampTo(0, 25);
  }

  public void SpendEnergy(int energy)
  {
    // Spending 15 from 10 leaves 0 rather than a negative total.
    currentEnergy -= energy.ClampToPositive();
    currentEnergy = currentEnergy.ClampTo(0, 25);
  }

  public void EnergyTick()
  {
    // Each call takes one second off the countdown. When it reaches 0 or below, 600 is added back
    // and one energy point is granted, so a call starting from 1 leaves 600 and adds a point.
    secondsToRechargeEnergy--;

    if (secondsToRechargeEnergy <= 0)
    {
      secondsToRechargeEnergy += 600;
      currentEnergy++;
    }
  }

  /// <summary>
  /// Subtracts the seconds received to the time left for recharging energy.
  /// </summary>
  public void AccountForTime(int seconds)
  {
    // The input is held to 0..6000 seconds, so the loop grants at most nine points, because 6000
    // drops to 600 after nine steps.
    seconds = seconds.ClampTo(0, 6000);

    // Each full 600 seconds beyond the first adds a point, but only while energy is under 10. For
    // example, 1500 seconds at 8 energy gives 9, then 10, and stops with 300 seconds left.
    while (seconds > 600 && currentEnergy < 10)
    {
      currentEnergy++;
      seconds -= 600;
    }

    // The remainder shortens the running countdown, which is then kept within 0..600; in that
    // example, 300 is taken off.
    secondsToRechargeEnergy -= seconds;
    secondsToRechargeEnergy = secondsToRechargeEnergy.ClampTo(0, 600);
  }
  #endregion
}
