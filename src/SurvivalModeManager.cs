/*
 * Runs survival mode, where a fixed team fights a chain of random foes. Each member's health is
 * kept as a ratio in a list parallel to the identifier list. Initialize sets up the team at full
 * health and resets the fight count. RequestFight picks the first living member, a random foe from
 * outside the team and a stage that cycles with the fight count, then asks FightManager to start
 * the fight. Health is read and changed through the first-alive helpers, and experience grows with
 * the fight count and the team's mean level.
 */
using Extensions.System;
using Extensions.System.Colections;
using Extensions.UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SurvivalModeManager : MonoBehaviour
{
    public event Action OnFightRequestSuccess = () => { };
    public event Action<string> OnFightRequestFail = (a) => { };

    /// <summary>
    /// Index i here matches index i in playerTeamHealth. Initialize rebuilds both lists together,
    /// and they must stay the same length.
    /// </summary>
    private List<int> playerTeamCharacterIdentifiers;
    /// <summary>
    /// Any ratio above 1e-06 counts as alive, and 0 or less means defeated.
    /// </summary>
    private List<float> playerTeamHealth;

    private GameCharacter foeCharacter;

    /// <summary>
    /// Raised in RequestFight before the fight starts, so it counts requested fights.
    /// InvalidateLastCombat takes one back.
    /// </summary>
    public int currentCombat;

    private bool lastBattleWasVictory;

    /// <summary>
    /// Experience scales with fights, adds an extra amount for each fight after the fifth, and uses
    /// rates set by the team's mean level rounded down. Seven fights in the second band give 7×35 +
    /// 2×10 = 265.
    /// </summary>
    public int CurrentExperiencePoints
    {
        get
        {
            int level = Mathf.FloorToInt(TeamMeanLevel);

            if (level.InRange(0, 1))
            {
                return currentCombat * 20 + (currentCombat - 5).ClampToPositive() * 5;
            }
            else if (level.InRange(2, 3))
            {
                return currentCombat * 35 + (currentCombat - 5).ClampToPositive() * 10;
            }
            else
            {
                return currentCombat * 50 + (currentCombat - 5).ClampToPositive() * 15;
            }
        }
    }

    public int CurrentCombat { get { return currentCombat; } }

    /// <summary>
    /// True while any member's health ratio is above the alive threshold.
    /// </summary>
    public bool IsTeamAbleToContinue => playerTeamHealth.Exists(i => i > 1e-06f);
    public bool LastBattleWasVictory
    {
        get { return lastBattleWasVictory; }
        set { lastBattleWasVictory = value; }
    }
    /// <summary>
    /// Highest level among the team's characters, read from CharacterManager, or 0 for an empty
    /// team.
    /// </summary>
    public int TeamMaximumLevel
    {
        get
        {
            int maxValue = 0;

            foreach (int characterIdentifier in playerTeamCharacterIdentifiers)
            {
                GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier);

                int characterLevel = character.Level;
                maxValue = Mathf.Max(maxValue, characterLevel);
            }

            return maxValue;
        }
    }
    /// <summary>
    /// The sum of levels divided as a float by the team size. Levels 3, 4 and 4 give about 3.67,
    /// which CurrentExperiencePoints floors to 3.
    /// </summary>
    public float TeamMeanLevel
    {
        get
        {
            int sum = 0;

            foreach (int characterIdentifier in playerTeamCharacterIdentifiers)
            {
                GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier);
                sum += character.Level;
            }

            return sum.DivideAsFloat(playerTeamCharacterIdentifiers.Count);
        }
    }

    private void Awake()
    {
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady += OnFightPreparationReady;
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail += OnFightPreparationFail;
    }
    private void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady -= OnFightPreparationReady;
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail -= OnFightPreparationFail;
        }
    }

    /// <summary>
    /// Copies the identifiers, gives each member a full health ratio of 1 and discards any earlier
    /// run.
    /// </summary>
    public void Initialize(IEnumerable<int> characterIdentifiers)
    {
        playerTeamCharacterIdentifiers = new List<int>();
        playerTeamHealth = new List<float>();

        foreach (int characterIdentifier in characterIdentifiers)
        {
            playerTeamCharacterIdentifiers.Add(characterIdentifier);
            playerTeamHealth.Add(1.0f);
        }

        currentCombat = 0;
    }
    /// <summary>
    /// Undoes the increment made by RequestFight, so the next request uses the same stage index
    /// again.
    /// </summary>
    public void InvalidateLastCombat()
    {
        currentCombat--;
    }

    public void RequestFight()
    {
        FightManager fightManager = Singleton<GameManager>.Instance.FightManager;

        if (IsTeamAbleToContinue)
        {
            // The first member above the alive threshold, in list order, is the one who fights.
            int playerId = GetFirstAliveCharacterIdentifier();
            IList<int> fightableIdentifiers = Singleton<GameManager>.Instance.CharacterManager.GetAllIdentifiers();
            // The foe is any known character not on the team, picked by RandomItem with that
            // filter.
            int foeId = fightableIdentifiers.RandomItem(id => !(playerTeamCharacterIdentifiers.Contains(id)));

            int stageCount = Singleton<GameManager>.Instance.StageManager.StageIdentifiers.Count;
            // Stages cycle with the fight count, so with 3 stages fight 5 uses stage index 5 mod 3
            // = 2.
            int stageId = Singleton<GameManager>.Instance.StageManager.StageIdentifiers[currentCombat.Mod(stageCount)];
            // Counted before the request, so a later preparation failure still leaves the count
            // raised.
            currentCombat++;

            // Foe level is the team's highest level plus a bonus drawn by NextInRange from an
            // array holding 0 three times, 1 twice and 2 once.
            fightManager.SetFoeCustomLevel(TeamMaximumLevel + new int[] { 0, 0, 0, 1, 1, 2 }.NextInRange());
            fightManager.RequestFight(playerId, foeId, stageId);
        }
        else
        {
            OnFightRequestFail("The current team is already defeated.");
        }
    }

    /// <summary>
    /// Returns -1 when no member is alive, a value no real ratio takes.
    /// </summary>
    public float GetFirstAliveCharacterHealthRatio()
    {
        for (int i = 0; i < playerTeamHealth.Count; i++)
        {
            if (playerTeamHealth[i] > 1e-06f)
            {
                return playerTeamHealth[i];
            }
        }

        return -1;
    }
    /// <summary>
    /// Only the first living member changes. Setting 0 makes the next member the first one alive.
    /// </summary>
    public void SetFirstAliveCharacterHealthRatio(float healthRatio)
    {
        for (int i = 0; i < playerTeamHealth.Count; i++)
        {
            if (playerTeamHealth[i] > 1e-06f)
            {
                playerTeamHealth[i] = healthRatio;
                break;
            }
        }
    }
    /// <summary>
    /// Same scan as the health getter, but it maps the health index to the parallel identifier
    /// list. Returns -1 if the team is defeated.
    /// </summary>
    private int GetFirstAliveCharacterIdentifier()
    {
        for (int i = 0; i < playerTeamHealth.Count; i++)
        {
            if (playerTeamHealth[i] > 1e-06f)
            {
                return playerTeamCharacterIdentifiers[i];
            }
        }

        return -1;
    }

    /// <summary>
    /// Recovers health for the first alive character of the team.
    /// </summary>
    public void RecoverHealth(float healthRatio)
    {
        for (int i = 0; i < playerTeamHealth.Count; i++)
        {
            if (playerTeamHealth[i] > 1e-06f)
            {
                // The sum is clamped by ClampToUnit, so 0.8 plus 0.5 becomes 1. Defeated members
                // are skipped, so this does not revive anyone.
                playerTeamHealth[i] = (playerTeamHealth[i] + healthRatio).ClampToUnit();
                break;
            }
        }
    }

    /// <summary>
    /// Index is a team position, not a character identifier.
    /// </summary>
    public Extensions.Tuple.Tuple<int, float> GetCharacterStatus(int index)
    {
        return Extensions.Tuple.Tuple.Create(playerTeamCharacterIdentifiers[index], playerTeamHealth[index]);
    }

    private void OnFightPreparationFail(string message)
    {
        OnFightRequestFail(message);
    }
    /// <summary>
    /// Unlike story mode, no counter changes here, because currentCombat was already raised in
    /// RequestFight.
    /// </summary>
    private void OnFightPreparationReady()
    {
        OnFightRequestSuccess();
    }
}
