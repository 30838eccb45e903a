using UnityEngine;

/// <summary>
/// Class to describe a stage.
/// </summary>
[System.Serializable]
public class GameStage
{
  [SerializeField]
  private int identifier;

  [SerializeField]
  private string name;

  [SerializeField]
  private Sprite preview;

  [SerializeField]
  private StageResourcePath definitionPath;

  /// <summary>
  /// Not serialized. It is attached at runtime through the internal setter and cleared by
  /// StageSet.Clean.
  /// </summary>
  private StageDefinition stageDefinition;

  /// <summary>
  /// Gets the identifier.
  /// </summary>
  public int Identifier
  {
    get { return this.identifier; }
  }

  /// <summary>
  /// Gets the in-game name.
  /// </summary>
  public string Name
  {
    get { return this.name; }
  }

  /// <summary>
  /// Gets the stage preview.
  /// </summary>
  public Sprite Preview
  {
    get { return this.preview; }
  }

  /// <summary>
  /// Gets the definition path.
  /// </summary>
  public StageResourcePath DefinitionPath
  {
    get { return this.definitionPath; }
  }

  /// <summary>
  /// Gets the stage definition.
  /// </summary>
  public StageDefinition StageDefinition
  {
    get { return this.stageDefinition; }
    // The setter is internal, so only code in this assembly can attach or clear the loaded
    // definition.
    internal set { this.stageDefinition = value; }
  }
}
