using System.Collections.Generic;
using Extensions.UnityEngine.EditorUtilities;
using UnityEngine;

/// <summary>
/// Scriptable object holding the playable characters and the defaults they fall back on.
/// </summary>
[CreateAssetMenu(fileName = "NewCharacterSet", menuName = "Character Set")]
public class CharacterSet : ScriptableObject
{
  [SerializeField]
  private GameCharacterInspectorList gameCharacters = new GameCharacterInspectorList();

  [SerializeField]
  private GameCharacterAnimations defaultAnimations;

  [SerializeField]
  private GameCharacterRegularMoveSet defaultRegularMoveSet;

  /// <summary>
  /// Gets the number of characters.
  /// </summary>
  public int Count
  {
    get { return this.gameCharacters.Count; }
  }

  /// <summary>
  /// Gets the characters.
  /// </summary>
  public IList<GameCharacter> Characters
  {
    get { return this.gameCharacters; }
  }

  /// <summary>
  /// Gets the animations of characters that have none of their own.
  /// </summary>
  public GameCharacterAnimations DefaultAnimations
  {
    get { return this.defaultAnimations; }
  }

  /// <summary>
  /// Gets the regular moves of characters that have none of their own.
  /// </summary>
  public GameCharacterRegularMoveSet DefaultRegularMoveSet
  {
    get { return this.defaultRegularMoveSet; }
  }

  /// <summary>
  /// Character list as the inspector shows it.
  /// </summary>
  [System.Serializable]
  private class GameCharacterInspectorList : InspectorList<GameCharacter>
  {
  }
}
