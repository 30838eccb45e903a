using System;
using UnityEngine;
using Extensions.System;
using Extensions.Attributes;

/// <summary>
/// A character that a player can use in the available play modes.
/// </summary>
[Serializable]
public class GameCharacter {
    #region Exposed Fields
    [SerializeField] private int identifier;
    [SerializeField] private string name;
    [SerializeField] private Sprite portrait;
    [SerializeField, WarningIfNull("Animation is not assigned.")]
    private GameCharacterAnimations animations;
    [SerializeField, WarningIfNull("Regular move set is not assigned.")]
    private GameCharacterRegularMoveSet regularMoveSet;
    [SerializeField, WarningIfNull("Punching combo is not assigned.")]
    private GameCharacterComboSet punchingComboSet;
    [SerializeField, WarningIfNull("Kicking combo is not assigned.")]
    private GameCharacterComboSet kickingComboSet;
    [SerializeField, WarningIfNull("Signature moves are not assigned.")]
    private GameCharacterSignatureMoves signatureMoves;
    /// <summary>
    /// Separate Android and iOS paths, chosen per platform when the definition is loaded.
    /// </summary>
    [SerializeField] private CharacterResourcePath definitionPath;
    #endregion
    #region Hidden Fields
    /// <summary>
    /// Not serialized, so it is null until assigned through the internal CharacterDefinition
    /// setter.
    /// </summary>
    private CharacterDefinition definition;
    #endregion
    #region Properties
    /// <summary>
    /// Gets the game character's identifier.
    /// </summary>
    /// <value>The game character's identifier.</value>
    public int Identifier {
        get { return identifier; }
        internal set { identifier = value; }
    }

    /// <summary>
    /// Gets the name of the character.
    /// </summary>
    /// <value>The name.</value>
    public string Name {
        get { return name; }
        // Only this setter applies Truncate(24); a name assigned in the inspector goes straight
        // into the serialized field without it.
        internal set { name = value.Truncate(24); }
    }

    /// <summary>
    /// Gets the portrait sprite of the game character.
    /// </summary>
    public Sprite Portrait => portrait;

    /// <summary>
    /// Gets the animations of the game character.
    /// </summary>
    public GameCharacterAnimations Animations => animations;

    /// <summary>
    /// Gets the regular move set of the game character.
    /// </summary>
    public GameCharacterRegularMoveSet RegularMoveSet => regularMoveSet;

    /// <summary>
    /// Gets the punching combo set of the game character.
    /// </summary>
    public GameCharacterComboSet PunchingComboSet => punchingComboSet;

    /// <summary>
    /// Gets the kicking combo set of the game character.
    /// </summary>
    public GameCharacterComboSet KickingComboSet => kickingComboSet;

    /// <summary>
    /// Gets the signature moves of the game character.
    /// </summary>
    public GameCharacterSignatureMoves SignatureMoves => signatureMoves;

    /// <summary>
    /// Gets the path to a game character's definition.
    /// </summary>
    /// <value>The path to a game character's definition.</value>
    public CharacterResourcePath DefinitionPath => definitionPath;
    
    /// <summary>
    /// Gets the defiinition file of the game character.
    /// </summary>
    /// <value>The game character's definition file.</value>
    public CharacterDefinition CharacterDefinition {
        get { return definition; }
        internal set { definition = value; }
    }

    /// <summary>
    /// Gets the current character level as calculated by persistent data.
    /// </summary>
    /// <value>The current character level.</value>
    public int Level {
        get { 
            // A locked character reports level 0 without its character data being read.
            return Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(identifier)
                ? Singleton<GameManager>.Instance.PersistentData.GetCharacterData(identifier).level : 0;
        }
    }

    /// <summary>
    /// Gets the current experience points as calculated by persistent data.
    /// </summary>
    /// <value>The current experience points.</value>
    public int Experience {
        get {
            // A locked character reports 0 experience without its character data being read.
            return Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(identifier)
                ? Singleton<GameManager>.Instance.PersistentData.GetCharacterData(identifier).experiencePoints : 0;
        }
    }

    /// <summary>
    /// Gets a descriptive string detailing the remaining points until the next level.
    /// </summary>
    /// <value>The experience to the next experience barrier.</value>
    public string ExperienceToNext {
        get {
            // Each level has a fixed target total, not a per-level amount. For example, level 2
            // with 3000 experience shows "2000". Level 5 and above shows "---".
            return Level switch
            {
                0 => $"{500 - Experience}",
                1 => $"{1500 - Experience}",
                2 => $"{5000 - Experience}",
                3 => $"{12500 - Experience}",
                4 => $"{50000 - Experience}",
                _ => "---"
            };
        }
    }
    
    /// <summary>
    /// Gets the move tag for signature moves.
    /// </summary>
    /// <value>The move tag.</value>
    public static string MoveTag => "Signature";
    #endregion
}
