using System.Collections.Generic;
using Extensions;
using Extensions.Attributes;
using Extensions.System.Colections;
using UnityEngine;

/// <summary>
/// Monobehaviour used to describe a chapter in the story mode.
/// Chapter rewards are contained here.
/// </summary>
public class StoryChapter : MonoBehaviour
{
  [Header("Chapter data")]
  [SerializeField]
  [Limited(0f, 999f)]
  private int identifier = 0;

  [SerializeField]
  private int stageIdentifier = 0;

  /// <summary>
  /// This list is the one searched by GetNode and filtered by StoryCombatNodes.
  /// </summary>
  public List<StoryNode> storyNodes;

  // Incentive to finish entire chapter rewards.
  [Header("Per combat rewards")]
  public int perCombatExperience;
  public RewardSet perCombatReward;

  // Global rewards.
  [Header("Global rewards")]
  public RewardSet partialFinalReward;
  public RewardSet fullFinalReward;


  /// <summary>
  /// Gets the identifier.
  /// </summary>
  public int Identifier
  {
      get { return identifier; }
  }

  /// <summary>
  /// Gets the stage identifier.
  /// </summary>
  public int StageIdentifier
  {
      get { return stageIdentifier; }
  }

  /// <summary>
  /// Gets the story combat nodes.
  /// </summary>
  public IList<StoryCombatNode> StoryCombatNodes
  {
      get
      {
          // Keeps only the nodes that carry a StoryCombatNode component and then converts each one
          // to that component. A new list is built on every read.
          IList<StoryNode> combatNodes = this.storyNodes.Select((n) => n.GetComponent<StoryCombatNode>() != null);
          return combatNodes.ConvertItems((n) => n.GetComponent<StoryCombatNode>());
      }
  }

  /// <summary>
  /// Gets the story node based in its identifier.
  /// </summary>
  /// <param name="nodeIdentifier">Node identifier.</param>
  /// <returns>Story node.</returns>
  public StoryNode GetNode(int nodeIdentifier)
  {
    // Returns the first node with a matching identifier, or null if none match. When identifiers
    // are duplicated, the later nodes are never found.
    return this.storyNodes.Find((node) => node.Identifier == nodeIdentifier);
  }
}
