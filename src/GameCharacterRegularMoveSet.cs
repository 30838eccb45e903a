/*
 * Hands out fresh copies of the serialized move list, each tagged with the character move tag and
 * stripped of combo links, so a regular move neither follows nor leads into another move.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable object for a <see cref="GameCharacter"/>'s common moves.
/// </summary>
[CreateAssetMenu(fileName = "NewGameCharacterRegularMoveSet", menuName = "Game character regular move set")]
public class GameCharacterRegularMoveSet : ScriptableObject
{
  [SerializeField]
  private MoveInfoReorderableList moveSequence;

  /// <summary>
  /// Gets the regular move lists.
  /// </summary>
  public IEnumerable<MoveInfo> Moves
  {
    get
    {
      // Instantiate clones each stored move, so the fields set below belong to the clones, and
      // every read of Moves builds a new set of clones.
      List<MoveInfo> tempMoves = new List<MoveInfo>(this.moveSequence.Count);

      foreach (MoveInfo move in this.moveSequence)
      {
        tempMoves.Add(Instantiate(move));
      }

      for (int i = 0; i < tempMoves.Count; i++)
      {
        tempMoves[i].description = GameCharacter.MoveTag;
        tempMoves[i].previousMoves = new MoveInfo[0];

        // Only the first frame link is cleared, and moves with no frame links skip this step.
        if (tempMoves[i].frameLinks.Length > 0)
        {
          tempMoves[i].frameLinks[0].linkableMoves = new MoveInfo[0];
        }
      }

      return tempMoves;
    }
  }
}
