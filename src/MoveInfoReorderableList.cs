using Extensions.UnityEngine.EditorUtilities;

/// <summary>
/// Reorderable list of moves.
/// </summary>
[System.Serializable]
public class MoveInfoReorderableList : InspectorList<MoveInfo>
{
}
