using UnityEngine;

/// <summary>
/// Placement of a character model when it is shown on a selection screen.
/// </summary>
public class SelectionParameters : MonoBehaviour
{
    /// <summary>
    /// Local position under the screen's character holder.
    /// </summary>
    public Vector3 position;

    /// <summary>
    /// Local rotation, as Euler angles.
    /// </summary>
    public Vector3 rotation;
}
