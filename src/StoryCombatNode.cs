using Extensions.Attributes;
using UnityEngine;

/// <summary>
/// Class used to denote a combat node.
/// Contains all the data related to an enemy encounter.
/// </summary>
public sealed class StoryCombatNode : StoryNode
{
    /// <summary>
    /// These values are set only in the inspector. No setters are exposed, so they cannot change at
    /// runtime through this class.
    /// </summary>
    [Header("Combat node fields")]
    [SerializeField]
    private int enemyIdentifier;

    [SerializeField]
    private int enemyLevel;

    [SerializeField]
    private bool isFinal;

    private bool isCleared;

    /// <summary>
    /// Gets the identifier of the enemy character for this node.
    /// </summary>
    public int EnemyIdentifier
    {
        get { return enemyIdentifier; }
    }

    /// <summary>
    /// Gets the level of the enemy.
    /// </summary>
    public int EnemyLevel
    {
        get { return enemyLevel; }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is the final combat.
    /// </summary>
    public bool IsFinal
    {
        // Only exposes the inspector flag.
        get { return isFinal; }
    }
}
