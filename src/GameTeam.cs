using System;
using UnityEngine;
using Extensions.System;
using Extensions.System.Colections;
using System.Collections;
using System.Collections.Generic;

#region Class GameTeam
/// <summary>
/// A team of game characters that a player can use during the available game modes.
/// </summary>
public class GameTeam : IEnumerable<GameTeamMember> {
    #region Fields
    /// <summary>
    /// Null until InitializeMembers runs, since the constructor does not create it. Every member
    /// that reads the list throws NullReferenceException before then.
    /// </summary>
    private List<GameTeamMember> gameTeam;
    /// <summary>
    /// Null until SelectMemberWithIdentifier finds a match. It holds the member object itself, so
    /// it still points to an old member after InitializeMembers replaces the list.
    /// </summary>
    private GameTeamMember selectedMember;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="GameTeam"/> class.
    /// </summary>
    public GameTeam() {}
    #endregion
    #region Properties
    /// <summary>
    /// Gets a value indicating whether the team is able to fight or it has been defeated.
    /// </summary>
    /// <value><c>true</c> if the team can fight; otherwise, <c>false</c>.</value>
    public bool IsAbleToFight => gameTeam.Exists((member) => !member.IsDead);

    /// <summary>
    /// Gets the maximum level a member of this game team has reached.
    /// </summary>
    /// <value>The maximum level.</value>
    public int MaximumLevel {
        get {
            // Starts at 0, so an empty team reports 0. Unlike GameCharacter.Level, this does not
            // check whether the character is unlocked.
            int maxLevel = 0;
            foreach(GameTeamMember member in gameTeam) {
                int level = member.GetCharacterLevel();
                maxLevel = Mathf.Max(maxLevel, level);
            }
            return maxLevel;
        }
    }

    /// <summary>
    /// Gets the mean level of the team that covers all members and takes their average.
    /// </summary>
    /// <value>The mean level.</value>
    public float MeanLevel {
        get {
            int levelSum = 0;
            foreach(GameTeamMember member in gameTeam) {
                levelSum += member.GetCharacterLevel();
            }
            // Every member counts equally. For example, levels 2, 3 and 5 give 10 / 3 ≈ 3.33.
            return levelSum.DivideAsFloat(gameTeam.Count);
        }
    }

    /// <summary>
    /// Gets the number of team members.
    /// </summary>
    /// <value>The total number of team members.</value>
    public int MemberCount => gameTeam.Count;

    /// <summary>
    /// Gets the selected member of the team.
    /// </summary>
    /// <value>The selected member.</value>
    public GameTeamMember SelectedMember => selectedMember;

    /// <summary>
    /// Gets the team member at the specified index.
    /// </summary>
    /// <param name="index">The 0-based index of the <c>GameTeamMember</c> to get.</param>
    public GameTeamMember this[int index] => gameTeam[index];
    #endregion
    #region Functions
    /// <summary>
    /// Determines whether this instance contains a team member with a specified character identifier.
    /// </summary>
    /// <param name="characterIdentifier">The game character's identifier.</param>
    /// <returns><c>true</c> if the specified game character identifier is available; otherwise, <c>false</c>.</returns>
    public bool ContainsMemberWithIdentifier(int characterIdentifier) {
        // Matches dead members too. Duplicate identifiers are allowed, so this only says at least
        // one exists.
        return gameTeam.Exists((member) => member.CharacterIdentifier == characterIdentifier);
    }

    /// <summary>
    /// Gets the game team member with the specified character identifier.
    /// </summary>
    /// <returns>The <see cref="GameTeamMember"/> with the specified character identifier; null if not found.</returns>
    /// <param name="characterIdentifier">The game character identifier.</param>
    public GameTeamMember GetMemberWithIdentifier(int characterIdentifier) {
        // With duplicate identifiers, the first member in list order is returned.
        return gameTeam.Find((member) => member.CharacterIdentifier == characterIdentifier);
    }

    /// <summary>
    /// Selects the team member with the specified character identifier.
    /// </summary>
    /// <param name="characterIdentifier">The game character's identifier.</param>
    public void SelectMemberWithIdentifier(int characterIdentifier) {
        // A miss clears any earlier selection to null instead of keeping it.
        selectedMember = gameTeam.Find((member) => member.CharacterIdentifier == characterIdentifier);
    }

    /// <summary>
    /// Initializes the team members with specified character identifiers.
    /// </summary>
    /// <param name="characterIdentifiers">A collection of character identifiers.</param>
    public void InitializeMembers(IEnumerable<int> characterIdentifiers) {
        // Replaces the whole list, dropping earlier members and their health. Duplicate
        // identifiers are kept, and every member starts at full health.
        gameTeam = new List<GameTeamMember>();
        foreach(int identifier in characterIdentifiers) {
            gameTeam.Add(new GameTeamMember(identifier));
        }
    }

    /// <summary>
    /// Sets the initial healths of the team members.
    /// </summary>
    /// <param name="healthList">A collection of initial health ratios.</param>
    public void SetMemberHealths(IEnumerable<float> healthList) {
        // Healths are matched to members by position. Extra values are ignored. If there are fewer
        // values than members, the rest keep their current health. Values go through the clamping
        // HealthRatio setter.
        int index = 0;
        foreach(float health in healthList) {
            if(gameTeam.IndexIsValid(index)) {
                gameTeam[index].HealthRatio = health;
                index++;
            } else {
                break;
            }
        }
    }

    /// <summary>
    /// Converts this instance to the format used in persistent data.
    /// </summary>
    /// <returns>This game team in the format used in persistent data.</returns>
    public PersistentStoryModeTeam ConvertToPersistentData() {
        // The two arrays are parallel, so index i of each describes the same member. Passing them
        // back through InitializeMembers and then SetMemberHealths rebuilds the team in the same
        // order.
        List<int> characterIdentifiers = new List<int>();
        List<float> healthRatios = new List<float>();
        foreach(GameTeamMember member in gameTeam) {
            characterIdentifiers.Add(member.CharacterIdentifier);
            healthRatios.Add(member.HealthRatio);
        }

        return new PersistentStoryModeTeam {
            memberIdentifiers = characterIdentifiers.ToArray(),
            memberHealthRatios = healthRatios.ToArray()
        };
    }
    #endregion

    #region IEnumerable implementation
    public IEnumerator<GameTeamMember> GetEnumerator() {
        return ((IEnumerable<GameTeamMember>)gameTeam).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return ((IEnumerable<GameTeamMember>)gameTeam).GetEnumerator();
    }
    #endregion
}
#endregion
#region Class GameTeamMember
/// <summary>
/// A character that a player can use as part of a game team.
/// </summary>
public class GameTeamMember {
    #region Fields
    private int characterIdentifier;
    private float healthRatio;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="GameTeamMember"/> class.
    /// </summary>
    /// <param name="characterIdentifier">A game character's identifier.</param>
    public GameTeamMember(int characterIdentifier) {
        this.characterIdentifier = characterIdentifier;
        // New members start at full health.
        this.healthRatio = 1.0f;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GameTeamMember"/> class.
    /// </summary>
    /// <param name="characterIdentifier">A game character's identifier.</param>
    /// <param name="healthRatio">A health ratio between 0 and 1.</param>
    public GameTeamMember(int characterIdentifier, float healthRatio) {
        this.characterIdentifier = characterIdentifier;
        // Goes through ClampToUnit like the HealthRatio setter, so both paths store the same
        // range.
        this.healthRatio = healthRatio.ClampToUnit();
    }
    #endregion
    #region Properties
    /// <summary>
    /// Gets or sets the game character's identifier.
    /// </summary>
    /// <value>The character's identifier.</value>
    public int CharacterIdentifier {
        get { return characterIdentifier; }
        // Changing the identifier points the member at another character but keeps its health
        // ratio.
        set { characterIdentifier = value; }
    }

    /// <summary>
    /// Gets or sets the health ratio of the character.
    /// </summary>
    /// <value>The ratio of current health to maximum health.</value>
    public float HealthRatio {
        get { return healthRatio; }
        // IsAtFullHealth and IsDead compare against this stored value with a 0.0001 margin. For
        // example, 0.99995 counts as full and 0.00005 counts as dead.
        set { healthRatio = value.ClampToUnit(); }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is at full health.
    /// </summary>
    /// <value><c>true</c> if this member is at max capacity; otherwise, <c>false</c>.</value>
    public bool IsAtFullHealth => healthRatio > 0.9999f;
    
    /// <summary>
    /// Gets a value indicating whether this instance is dead.
    /// </summary>
    /// <value><c>true</c> if this member is dead; otherwise, <c>false</c>.</value>
    public bool IsDead => healthRatio < 0.0001f;
    #endregion
    #region Functions
    /// <summary>
    /// Gets the level of the game character based on persistent data.
    /// </summary>
    public int GetCharacterLevel() {
        // Reads persistent data with no unlock check, so locked characters depend on what
        // GetCharacterData returns for them.
        return Singleton<GameManager>.Instance.PersistentData
                                     .GetCharacterData(characterIdentifier).level;
    }

    /// <summary>
    /// Gets the portrait of the underlying game character.
    /// </summary>
    public Sprite GetCharacterPortrait() {
        return Singleton<GameManager>.Instance.CharacterManager
                                     .GetCharacter(characterIdentifier).Portrait;
    }
    #endregion
}
#endregion

#region Exceptions
/// <summary>
/// Thrown when the game character's resources cannot be loaded by the <code>CharacterManager</code> class.
/// </summary>
public class MissingCharacterException : Exception {
    #region Fields
    /// <summary>
    /// Stays 0 when a constructor without an identifier is used, so a 0 here cannot be told apart
    /// from character 0.
    /// </summary>
    private int characterId;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    public MissingCharacterException() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    /// <param name="characterId">The identifier of the character that cannot be loaded.</param>
    public MissingCharacterException(int characterId) {
        this.characterId = characterId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    public MissingCharacterException(string message) : base(message) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="characterId">The identifier of the character that cannot be loaded.</param>
    public MissingCharacterException(string message, int characterId) : base(message) {
        this.characterId = characterId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="inner">The inner exception that was thrown.</param>
    public MissingCharacterException(string message, Exception inner) : base(message, inner) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="MissingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="inner">The inner exception that was thrown.</param>
    /// <param name="characterId">The identifier of the character that cannot be loaded.</param>    
    public MissingCharacterException(string message, Exception inner, int characterId) : base(message, inner) {
        this.characterId = characterId;
    }
    #endregion
    #region Properties
    /// <summary>
    /// Gets the identifier of the character that cannot be loaded.
    /// </summary>
    /// <value>The erroneous character's identifier.</value>
    public int CharacterId => characterId;
    #endregion
}

/// <summary>
/// Thrown when a game character identifier cannot be matched with a valid character fetch resource.
/// </summary>
public class NonExistingCharacterException : Exception {
    #region Fields
    /// <summary>
    /// Stays 0 when a constructor without an identifier is used, so a 0 here cannot be told apart
    /// from character 0.
    /// </summary>
    private int characterId;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    public NonExistingCharacterException() {}

    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    /// <param name="characterId">The invalid identifier not belonging to any game character.</param>
    public NonExistingCharacterException(int characterId) {
        this.characterId = characterId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    public NonExistingCharacterException(string message) : base(message) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="characterId">The invalid identifier not belonging to any game character.</param>
    public NonExistingCharacterException(string message, int characterId) : base(message) {
        this.characterId = characterId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="inner">The inner exception that was thrown.</param>
    public NonExistingCharacterException(string message, Exception inner) : base(message, inner) {}

    /// <summary>
    /// Initializes a new instance of the <see cref="NonExistingCharacterException"/> class.
    /// </summary>
    /// <param name="message">A message that describes the error.</param>
    /// <param name="inner">The inner exception that was thrown.</param>
    /// <param name="characterId">The invalid identifier not belonging to any game character.</param>
    public NonExistingCharacterException(string message, Exception inner, int characterId) : base(message, inner) {
        this.characterId = characterId;
    }
    #endregion
    #region Properties
    /// <summary>
    /// Gets the invalid identifier not belong to any game character.
    /// </summary>
    /// <value>The invalid identifier.</value>
    public int CharacterId => characterId;
    #endregion
}
#endregion
