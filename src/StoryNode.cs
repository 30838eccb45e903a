using System.Collections.Generic;
using Extensions.Attributes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that contains the base for a chapter mode section for the story mode.
/// </summary>
public abstract class StoryNode : MonoBehaviour
{
    [Header("General node fields")]
    [SerializeField]
    [Limited(0f, 9999f)]
    protected int identifier;

    protected Button button;

    [SerializeField]
    protected List<StoryNode> previousNodes = new List<StoryNode>();

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    public int Identifier
    {
        get { return this.identifier; }
    }

    /// <summary>
    /// Gets the previous nodes, if any.
    /// </summary>
    public IList<StoryNode> PreviousNodes
    {
        // Callers get a read-only view of the live list. Later inspector changes show through, but
        // writing through the view throws NotSupportedException.
        get { return this.previousNodes.AsReadOnly(); }
    }

    private void OnDrawGizmos()
    {
        foreach (StoryNode node in this.previousNodes)
        {
            // Saves and restores the gizmo colour so other gizmo drawing is not tinted red.
            Color originalColor = Gizmos.color;
            Gizmos.color = Color.red;
            // A null entry in previousNodes throws here, so every slot must be assigned.
            Gizmos.DrawLine(this.transform.position, node.transform.position);
            Gizmos.color = originalColor;
        }
    }
}
