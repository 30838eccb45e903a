/*
 * Counts fight statistics for player 1 and the foe by listening to UFE block, hit and move events
 * and writing into one BattleStats object. A game-begin event replaces that object and subscribes
 * the counters again. A game-end event records whether player 1 won and unsubscribes them, and
 * OnDestroy drops every subscription. Callers read the results through the BattleStats property
 * and report the best combo through RegisterComboCount.
 */
using UnityEngine;

public class BattleStatsManager : MonoBehaviour
{
    private BattleStats battleStats = new BattleStats();

    //Getters
    public BattleStats BattleStats
    {
        get { return battleStats; }
    }

    //Messages
    public void Awake()
    {
        // Game begin restarts tracking with fresh stats, and game end stops it after storing the
        // result, so each match fills its own BattleStats.
        UFE.OnGameBegin += UFE_OnGameBegin;
        UFE.OnGameEnds += UFE_OnGameEnds;

        // Tracking is started on the BattleStatsManager held by GameManager, before any game-begin
        // event arrives.
        Singleton<GameManager>.Instance.BattleStatsManager.StartStatTracking();
    }

    public void OnDestroy()
    {
        UFE.OnGameBegin -= UFE_OnGameBegin;
        UFE.OnGameEnds -= UFE_OnGameEnds;
        StopStatTracking();
    }

    //Stat Methods
    public void RegisterComboCount(int comboCount)
    {
        // Keeps only the highest value reported: calls with 3, 7 and then 5 leave maximumCombo at
        // 7.
        if (comboCount > battleStats.maximumCombo) {
            battleStats.maximumCombo = comboCount;
        }
    }

    /// <summary>
    /// Drops the handlers of an earlier call first, so each hit, block or move is counted once.
    /// </summary>
    public void StartStatTracking()
    {
        battleStats = new BattleStats();

        StopStatTracking();

        UFE.OnBlock += UFE_OnBlock;
        UFE.OnHit += UFE_OnHit;
        UFE.OnMove += UFE_OnMove;
    }

    public void StopStatTracking()
    {
        UFE.OnBlock -= UFE_OnBlock;
        UFE.OnHit -= UFE_OnHit;
        UFE.OnMove -= UFE_OnMove;
    }

    //Event handlers
    private void UFE_OnGameBegin(CharacterInfo player1, CharacterInfo player2, StageOptions stage)
    {
        StartStatTracking();
    }

    private void UFE_OnGameEnds(CharacterInfo winner, CharacterInfo loser)
    {
        // True only when the winner is the same reference UFE returns for player 1; a foe win or
        // any other character gives false.
        battleStats.playerWon = (winner == UFE.GetPlayer1());
        StopStatTracking();
    }

    //Extras
    private void UFE_OnBasicMove(BasicMoveReference basicMove, CharacterInfo player)
    {
        if(player == UFE.GetPlayer1())
        {
            if(basicMove == BasicMoveReference.Crouching)
            {
                battleStats.crouchCount++;
            }

            if(basicMove == BasicMoveReference.JumpBack || basicMove == BasicMoveReference.JumpForward || basicMove == BasicMoveReference.JumpStraight)
            {
                battleStats.jumpCount++;
            }
        }
    }

    private void UFE_OnBlock(HitBox strokeHitBox, MoveInfo move, CharacterInfo player)
    {
        if(player == UFE.GetPlayer1())
        {
            battleStats.successfulBlocks++;
        }
    }

    private void UFE_OnHit(HitBox strokeHitBox, MoveInfo move, CharacterInfo player)
    {
        // Each hit goes to exactly one counter, by whether the event's character is player 1, so
        // the two totals add up to all hits raised.
        if(player == UFE.GetPlayer1())
        {
            battleStats.selfSuccessfulHits++;
        }
        else
        {
            battleStats.foeSuccessfulHits++;
        }
    }

    private void UFE_OnMove(MoveInfo move, CharacterInfo player)
    {
        if(player == UFE.GetPlayer1())
        {
            battleStats.selfMoveExecutionCount++;
        }
        else
        {
            battleStats.foeMoveExecutionCount++;
        }
    }
}
