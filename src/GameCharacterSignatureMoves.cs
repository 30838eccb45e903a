using Extensions;
using UnityEngine;

/// <summary>
/// Scriptable object for a <see cref="GameCharacter"/>'s unique moves.
/// </summary>
[CreateAssetMenu(fileName = "NewGameCharacterMoves", menuName = "Game character moves")]
public class GameCharacterSignatureMoves : ScriptableObject
{
  [SerializeField]
  private MoveInfo intro;

  [SerializeField]
  private MoveInfo special;

  [SerializeField]
  private MoveInfo ultimate;

  /// <summary>
  /// Gets the intro move.
  /// </summary>
  public MoveInfo Intro
  {
    get { return this.TagMove(this.intro); }
  }

  /// <summary>
  /// Gets the special move.
  /// </summary>
  public MoveInfo Special
  {
    get { return this.TagMove(this.special); }
  }

  /// <summary>
  /// Gets the ultimate move.
  /// </summary>
  public MoveInfo Ultimate
  {
    get { return this.TagMove(this.ultimate); }
  }

  /// <summary>
  /// Tags a move.
  /// </summary>
  /// <param name="moveInfo">Move being taggef.</param>
  /// <returns>Tagged move.</returns>
  private MoveInfo TagMove(MoveInfo moveInfo)
  {
    // An unassigned slot yields null.
    if (moveInfo == null)
    {
      return null;
    }

    // Unlike the combo and regular sets, these moves are not cloned. The tag is written onto the
    // referenced asset itself, so every reader shares the same object.
    moveInfo.description = GameCharacter.MoveTag;
    return moveInfo;
  }
}
