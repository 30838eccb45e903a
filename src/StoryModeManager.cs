/*
 * Runs story mode. It holds the current chapter, the selected combat node and the player's team,
 * checks which nodes are open from saved progress, and asks the shared FightManager to start a
 * fight. Callers set a chapter with InitializeStoryChapter, a node with InitializeStoryCombat and
 * a team with InitializeTeamFromSaveData before RequestFight. Results come back through
 * FightManager's preparation events, which this class relays as OnFightRequestSuccess or
 * OnFightRequestFail. Node clearance and reward collection are read from GameManager's persistent
 * data, not stored here.
 */
using Extensions.System.Colections;
using Extensions.UnityEngine;
using System;
using UnityEngine;

public class StoryModeManager : MonoBehaviour
{
    /// <summary>
    /// Chapters that InitializeStoryChapter(int) searches by Identifier.
    /// </summary>
    [SerializeField]
    private StoryChapter[] storyChapterPrefabs = default;

    private GameTeam playerTeam;
    private StoryChapter currentStoryChapterPrefab;
    private StoryCombatNode currentCombatNode;
    /// <summary>
    /// Counts fights whose preparation succeeded since the chapter was last initialized.
    /// </summary>
    private int combatIndex;

    /// <summary>
    /// Starting each event with an empty handler lets the class raise it without a null check.
    /// </summary>
    public event Action OnFightRequestSuccess = () => { };
    public event Action<string> OnFightRequestFail = (a) => { };

    public int CombatIndex => combatIndex;
    public StoryChapter CurrentStoryChapterPrefab => currentStoryChapterPrefab;
    public StoryCombatNode CurrentCombatNode => currentCombatNode;
    /// <summary>
    /// A fight needs a node, a team and a selected member. The node must also be a start node with
    /// no predecessors, or have at least one predecessor already traversed in saved progress.
    /// </summary>
    public bool IsFightAvailable => currentCombatNode != null
        && playerTeam != null
        && playerTeam.SelectedMember != null
        && (currentCombatNode.PreviousNodes.Count == 0 || currentCombatNode.PreviousNodes.Exists(node => Singleton<GameManager>.Instance.PersistentData.IsStoryNodeTraversed(node.Identifier)));
    /// <summary>
    /// The chapter counts as complete once any node marked final has been traversed, even if other
    /// nodes are not cleared. It needs a chapter to be set.
    /// </summary>
    public bool IsChapterCompleted => currentStoryChapterPrefab.StoryCombatNodes.Exists(combatNode => combatNode.IsFinal && Singleton<GameManager>.Instance.PersistentData.IsStoryNodeTraversed(combatNode.Identifier));
    public int PerCombatExperience => currentStoryChapterPrefab.perCombatExperience;
    public RewardSet PerCombatReward => currentStoryChapterPrefab.perCombatReward;
    public GameTeam PlayerTeam => playerTeam;

    /// <summary>
    /// Walks the team in order and returns the first living member's character identifier, or -1
    /// when all are dead.
    /// </summary>
    public int FirstAliveCharacterIdentifier
    {
        get
        {
            foreach (GameTeamMember character in playerTeam)
            {
                if (character.IsDead == false)
                {
                    return character.CharacterIdentifier;
                }
            }

            return -1;
        }
    }
    /// <summary>
    /// Returns the first node, in the chapter's list order, that is open but not yet cleared, or -1
    /// when every open node is already traversed.
    /// </summary>
    public int FirstAvailableCombatNodeIdentifier
    {
        get
        {
            foreach (StoryCombatNode node in currentStoryChapterPrefab.StoryCombatNodes)
            {
                if (IsCombatNodeSelectable(node.Identifier) && !IsCombatNodeCleared(node.Identifier))
                {
                    return node.Identifier;
                }
            }

            return -1;
        }
    }
    
    private void Awake()
    {
        playerTeam = new GameTeam();

        // Both handlers stay subscribed for the life of the object, and OnDestroy removes them.
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady += OnFightPreparationReady;
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail += OnFightPreparationFail;
    }
    private void OnDestroy()
    {
        // Skips unsubscribing when the GameManager instance is already gone, as can happen when
        // objects are destroyed together.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady -= OnFightPreparationReady;
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail -= OnFightPreparationFail;
        }
    }

    public bool IsCombatNodeCleared(int identifier)
    {
        return Singleton<GameManager>.Instance.PersistentData.IsStoryNodeTraversed(identifier);
    }
    /// <summary>
    /// Whether a combat node's dependencies are found or not.
    /// </summary>
    public bool IsCombatNodeSelectable(int identifier)
    {
        // Applies the same predecessor rule as IsFightAvailable to any node of the current chapter
        // by identifier. An unknown identifier or a node that is not a combat node gives false.
        StoryNode node = CurrentStoryChapterPrefab.GetNode(identifier);

        if (node != null && node is StoryCombatNode)
        {
            return node.PreviousNodes.Count == 0 || node.PreviousNodes.Exists(previousNode => Singleton<GameManager>.Instance.PersistentData.IsStoryNodeTraversed(previousNode.Identifier));
        }

        return false;
    }

    /// <summary>
    /// Resets the fight count but keeps the selected combat node.
    /// </summary>
    public void InitializeStoryChapter(StoryChapter storyChapterPrefab)
    {
        currentStoryChapterPrefab = storyChapterPrefab;
        combatIndex = 0;
    }
    /// <summary>
    /// If no chapter matches the identifier, the current chapter and combatIndex stay as they were.
    /// </summary>
    public void InitializeStoryChapter(int storyChapterId)
    {
        foreach (StoryChapter storyChapterPrefab in storyChapterPrefabs)
        {
            if (storyChapterPrefab.Identifier == storyChapterId)
            {
                InitializeStoryChapter(storyChapterPrefab);
                break;
            }
        }
    }
    /// <summary>
    /// Searches only the current chapter, and an unmatched id leaves the previously selected node
    /// in place.
    /// </summary>
    public void InitializeStoryCombat(int id)
    {
        foreach (StoryCombatNode combatNode in currentStoryChapterPrefab.StoryCombatNodes)
        {
            if (combatNode.Identifier == id)
            {
                currentCombatNode = combatNode;
                break;
            }
        }
    }
    public void InitializeStoryCombat(StoryCombatNode storyCombatNode)
    {
        currentCombatNode = storyCombatNode;
    }
    public void InitializeTeamFromSaveData(PersistentStoryModeTeam data)
    {
        playerTeam.InitializeMembers(data.memberIdentifiers);
        playerTeam.SetMemberHealths(data.memberHealthRatios);
    }

    public bool IsRewardCollected(int identifier)
    {
        return Singleton<GameManager>.Instance.PersistentData.IsStoryRewardCollected(identifier);
    }

    /// <summary>
    /// Checks run in order. A defeated team fails first with its own message, then a missing or
    /// locked node fails with a second message.
    /// </summary>
    public void RequestFight()
    {
        if (playerTeam.IsAbleToFight == false)
        {
            OnFightRequestFail("The current team is already defeated.");
            return;
        }

        if (IsFightAvailable)
        {
            FightManager fightManager = Singleton<GameManager>.Instance.FightManager;

            int playerId = playerTeam.SelectedMember.CharacterIdentifier;
            int foeId = currentCombatNode.EnemyIdentifier;
            int foeLevel = currentCombatNode.EnemyLevel;

            // The player fights at its regular level. The foe's level is raised by the saved
            // prestige, so a level 4 enemy with prestige 2 becomes level 6.
            fightManager.SetPlayerRegularLevel();
            fightManager.SetFoeCustomLevel(foeLevel + Singleton<GameManager>.Instance.PersistentData.prestige);
            // Success is not known here. It arrives later through OnFightPreparationReady or
            // OnFightPreparationFail.
            fightManager.RequestFight(playerId, foeId, currentStoryChapterPrefab.StageIdentifier);
        }
        else
        {
            OnFightRequestFail("A valid battle is not selected.");
        }
    }

    private void OnFightPreparationFail(string message)
    {
        OnFightRequestFail(message);
    }
    /// <summary>
    /// The fight is counted before listeners are told, so OnFightRequestSuccess handlers already
    /// see the new CombatIndex.
    /// </summary>
    private void OnFightPreparationReady()
    {
        combatIndex++;
        OnFightRequestSuccess();
    }
}
