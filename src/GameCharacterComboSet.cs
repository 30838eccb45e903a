using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scriptable object for a <see cref="GameCharacter"/>'s special moves.
/// </summary>
[CreateAssetMenu(fileName = "NewGameCharacterComboSet", menuName = "Game character combo set")]
public class GameCharacterComboSet : ScriptableObject
{
  [SerializeField]
  private MoveInfoReorderableList moveSequence;

  /// <summary>
  /// Gets the combo move list.
  /// </summary>
  public IEnumerable<MoveInfo> ComboMoves
  {
    get
    {
      // Clones every entry on each read so the linking below edits copies, never the serialized
      // assets. Each access returns new instances.
      List<MoveInfo> moveList = new List<MoveInfo>(this.moveSequence.Count);

      foreach (MoveInfo move in this.moveSequence)
      {
        moveList.Add(Instantiate(move));
      }

      for (int i = 0; i < moveList.Count; i++)
      {
        MoveInfo previousMove = i <= 0 ? null : moveList[i - 1];
        MoveInfo currenMove = moveList[i];
        MoveInfo nextMove = i >= moveList.Count - 1 ? null : moveList[i + 1];

        // Runs only after every clone exists, so each move is linked to its neighbouring clones
        // rather than to the original assets. Example: for A, B, C, A links to B, B links to C, C
        // links to nothing, and B's previous move is A.
        moveList[i] = this.TagAndCombineMove(previousMove, currenMove, nextMove);
      }

      return moveList;
    }
  }

  /// <summary>
  /// Combines the move to link it with the previous and next moves and tags it.
  /// </summary>
  /// <param name="previousMove">Previous move in the combo.</param>
  /// <param name="currentMove">Current move.</param>
  /// <param name="nextMove">Next move in the combo.</param>
  /// <returns>Linked and tagges move.</returns>
  private MoveInfo TagAndCombineMove(MoveInfo previousMove, MoveInfo currentMove, MoveInfo nextMove)
  {
    if (currentMove == null)
    {
      return null;
    }

    currentMove.description = GameCharacter.MoveTag;

    if (nextMove != null)
    {
      if (currentMove.frameLinks.Length > 0)
      {
        // Only the first frame link is rewritten. It now allows just the next move in the chain.
        currentMove.frameLinks[0].linkableMoves = new MoveInfo[] { nextMove };
      }
    }
    else
    {
      if (currentMove.frameLinks.Length > 0)
      {
        currentMove.frameLinks[0].linkableMoves = new MoveInfo[0];
      }
    }

    currentMove.previousMoves = previousMove != null ? new MoveInfo[] { previousMove } : new MoveInfo[0];

    return currentMove;
  }
}
