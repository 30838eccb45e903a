using System.Collections.Generic;
using Extensions.UnityEngine.EditorUtilities;
using UnityEngine;

/// <summary>
/// Scriptable object containing a reference to a stage set.
/// </summary>
[CreateAssetMenu(fileName = "NewStageSet", menuName = "Stage Set")]
public class StageSet : ScriptableObject
{
  /// <summary>
  /// Initialized so Count and Stages work on a newly created asset.
  /// </summary>
  [SerializeField]
  private GameStageInspectorList gameStages = new GameStageInspectorList();

  /// <summary>
  /// Gets the number of stages.
  /// </summary>
  public int Count
  {
    get { return this.gameStages.Count; }
  }

  /// <summary>
  /// Gets the stages.
  /// </summary>
  public IList<GameStage> Stages
  {
    // Returns the live list, not a copy. Callers that change it change the asset's list.
    get { return this.gameStages; }
  }

  /// <summary>
  /// Erases any runtime data that should not be serialized.
  /// </summary>
  internal void Clean()
  {
    // Drops only the runtime-attached definitions. The stage list itself is kept.
    foreach (GameStage stage in this.gameStages)
    {
      stage.StageDefinition = null;
    }
  }

  /// <summary>
  /// Stage scene references.
  /// </summary>
  [System.Serializable]
  private class GameStageInspectorList : InspectorList<GameStage>
  {
  }
}
