// Stand-in for the Universal Fighting Engine's UFE class: a plain engine that fights no fight; hits, rounds and game ends come from its hook methods.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the configuration, the two fighters with their life and gauge, rounds and pause state,
/// shows the screens the configuration names and raises the engine's events. A scene starts it
/// with <see cref="Initialize"/>; the player program or a test lands hits and ends rounds through
/// the hook methods (typed as <c>UFE Hit 2 30</c>).
/// </summary>
public static partial class UFE
{
    /// <summary>Seconds between a round's end and the next round or the game's end.</summary>
    private const float RoundEndDelay = 2f;

    public static GlobalInfo config;
    public static GameMode gameMode;

    public static event Action<CharacterInfo, CharacterInfo, StageOptions> OnGameBegin;
    public static event Action<CharacterInfo, CharacterInfo> OnGameEnds;
    public static event Action<HitBox, MoveInfo, CharacterInfo> OnHit;
    public static event Action<HitBox, MoveInfo, CharacterInfo> OnBlock;
    public static event Action<MoveInfo, CharacterInfo> OnMove;

    /// <summary>Actions run after a delay, while not paused. Read anew every frame: the game swaps the list.</summary>
    private static List<DelayedAction> delayedSynchronizedActions = new List<DelayedAction>();

    private static UFEDriver driver;
    private static UFEScreen currentScreen;
    private static BattleGUI battleGUI;
    private static StageOptions stage;
    private static ControlsScript player1Controls;
    private static ControlsScript player2Controls;
    private static readonly bool[] cpu = new bool[2];
    private static bool paused;
    private static bool roundOn;
    private static int player1Wins;
    private static int player2Wins;
    private static bool networkGame;
    private static string hostAddress;
    private static float musicVolume = 1f;
    private static float soundFXVolume = 1f;

    /// <summary>
    /// Starts the engine in the fight scene: keeps the configuration, clears the last game's state
    /// and creates the engine's object, which shows the main menu screen on its first frame.
    /// </summary>
    public static void Initialize(GlobalInfo globalInfo)
    {
        config = globalInfo;
        currentScreen = null;
        battleGUI = null;
        stage = null;
        player1Controls = null;
        player2Controls = null;
        paused = false;
        roundOn = false;
        networkGame = false;
        hostAddress = null;
        delayedSynchronizedActions = new List<DelayedAction>();

        if (driver != null) {
            UnityEngine.Object.Destroy(driver.gameObject);
        }

        driver = new GameObject("UFE").AddComponent<UFEDriver>();
    }

    public static CharacterInfo GetPlayer1()
    {
        return config.player1Character;
    }

    public static CharacterInfo GetPlayer2()
    {
        return config.player2Character;
    }

    public static ControlsScript GetPlayer1ControlsScript()
    {
        return player1Controls;
    }

    public static ControlsScript GetPlayer2ControlsScript()
    {
        return player2Controls;
    }

    public static void SetPlayer1(CharacterInfo player)
    {
        config.player1Character = player;
        player.playerNum = 1;
    }

    public static void SetPlayer2(CharacterInfo player)
    {
        config.player2Character = player;
        player.playerNum = 2;
    }

    public static void SetStage(StageOptions stageOptions)
    {
        stage = stageOptions;
    }

    /// <summary>Marks player 1 or 2 as driven by the computer (no fighting here either way).</summary>
    public static void SetCPU(int player, bool cpuToggle)
    {
        cpu[player - 1] = cpuToggle;
    }

    public static void SetMusicVolume(float volume)
    {
        musicVolume = volume;
    }

    public static void SetSoundFXVolume(float volume)
    {
        soundFXVolume = volume;
    }

    public static bool isPaused()
    {
        return paused;
    }

    /// <summary>Pauses or resumes the game; pausing shows the pause screen unless it is up, resuming hides it.</summary>
    public static void PauseGame(bool pause)
    {
        paused = pause;

        bool pauseScreenShown = currentScreen != null && currentScreen is PauseScreen;

        if (pause && !pauseScreenShown && config.gameGUI.pauseScreen != null) {
            ShowScreen(config.gameGUI.pauseScreen);
        } else if (!pause && pauseScreenShown) {
            ShowScreen(null);
        }
    }

    /// <summary>Hides the screen shown (OnHide, then destroyed) and shows a copy of the given prefab (OnShow); null only hides.</summary>
    public static void ShowScreen(UFEScreen screen)
    {
        if (currentScreen != null) {
            currentScreen.OnHide();
            UnityEngine.Object.Destroy(currentScreen.gameObject);
        }

        currentScreen = null;

        if (screen != null) {
            currentScreen = Spawn(screen);
            currentScreen.OnShow();
        }
    }

    /// <summary>
    /// Starts a game between the two players on the stage set: the screen shown is hidden, the battle
    /// GUI shown, then the game begins (OnGameBegin) and its first round (OnRoundBegin, OnTimer).
    /// </summary>
    public static void StartGame()
    {
        ShowScreen(null);
        HideBattleGUI();

        CharacterInfo player1 = GetPlayer1();
        CharacterInfo player2 = GetPlayer2();

        player1.currentLifePoints = player1.lifePoints;
        player2.currentLifePoints = player2.lifePoints;
        player1.currentGaugePoints = 0;
        player2.currentGaugePoints = 0;

        player1Controls = new ControlsScript { myInfo = player1 };
        player2Controls = new ControlsScript { myInfo = player2 };
        player1Controls.opControlsScript = player2Controls;
        player2Controls.opControlsScript = player1Controls;

        player1Wins = 0;
        player2Wins = 0;
        config.currentRound = 1;
        paused = false;
        roundOn = true;

        if (config.gameGUI.battleGUI != null) {
            battleGUI = (BattleGUI)Spawn(config.gameGUI.battleGUI);
            battleGUI.OnShow();
        }

        OnGameBegin?.Invoke(player1, player2, stage);

        if (battleGUI != null) {
            battleGUI.OnGameBegin(player1, player2, stage);
            battleGUI.OnRoundBegin(config.currentRound);
            battleGUI.OnTimer(config.roundOptions.timer);
        }
    }

    /// <summary>Hosts a network game: sets the network mode and shows the character selection screen (the peer's link comes later).</summary>
    public static void HostGame()
    {
        StartNetworkGame(null);
    }

    /// <summary>Joins the network game hosted at the address: sets the network mode and shows the character selection screen.</summary>
    public static void JoinGame(string address)
    {
        StartNetworkGame(address);
    }

    // ---- Hooks: the player program (typed "UFE <Method> args") or a test says what happens in the fight. ----

    /// <summary>
    /// <c>UFE Hit player damage</c>: the opponent hits <paramref name="player"/> for <paramref name="damage"/>
    /// life points with its first attack move (OnMove and OnHit with the hitter, then OnLifePointsChange); at
    /// 0 life the round is lost (in the training room, life refills instead: that mode has no end of its own).
    /// </summary>
    public static void Hit(int player, float damage)
    {
        CharacterInfo victim = Fighter(player);
        if (victim == null) return;
        CharacterInfo hitter = Opponent(victim);

        OnMove?.Invoke(FirstAttackMove(hitter), hitter);
        OnHit?.Invoke(new HitBox(), FirstAttackMove(hitter), hitter);
        ChangeLife(victim, Mathf.Max(0, victim.currentLifePoints - damage));
    }

    /// <summary><c>UFE Block player</c>: <paramref name="player"/> blocks the opponent's attack move (OnMove with the attacker, then OnBlock with the blocker).</summary>
    public static void Block(int player)
    {
        CharacterInfo blocker = Fighter(player);
        if (blocker == null) return;

        OnMove?.Invoke(FirstAttackMove(Opponent(blocker)), Opponent(blocker));
        OnBlock?.Invoke(new HitBox(), FirstAttackMove(Opponent(blocker)), blocker);
    }

    /// <summary>
    /// <c>UFE Combo player hits</c>: <paramref name="player"/> lands a combo of <paramref name="hits"/>; the
    /// opponent's ControlsScript.comboHits (hits taken in a row) becomes that many and the combo alert
    /// about <paramref name="player"/> is raised.
    /// </summary>
    public static void Combo(int player, int hits)
    {
        CharacterInfo attacker = Fighter(player);
        if (attacker == null) return;

        ControlsScript attackerControls = attacker == GetPlayer1() ? player1Controls : player2Controls;
        attackerControls.opControlsScript.comboHits = hits;

        if (battleGUI != null) {
            battleGUI.OnNewAlert(config.selectedLanguage.combo, attacker);
        }
    }

    /// <summary><c>UFE Move player</c>: <paramref name="player"/> performs its first attack move and misses (OnMove).</summary>
    public static void Move(int player)
    {
        CharacterInfo mover = Fighter(player);
        if (mover == null) return;

        OnMove?.Invoke(FirstAttackMove(mover), mover);
    }

    /// <summary><c>UFE Gauge player points</c>: sets <paramref name="player"/>'s gauge, within 0 and its maximum.</summary>
    public static void Gauge(int player, float points)
    {
        CharacterInfo fighter = Fighter(player);
        if (fighter == null) return;

        fighter.currentGaugePoints = Mathf.Clamp(points, 0, fighter.maxGaugePoints);
    }

    /// <summary><c>UFE KO player</c>: <paramref name="player"/> is knocked out and loses the round.</summary>
    public static void KO(int player)
    {
        CharacterInfo loser = Fighter(player);
        if (loser == null) return;

        ChangeLife(loser, 0);
    }

    /// <summary>
    /// <c>UFE TimeOut</c>: the round's time is over (OnTimeOver); then the fighter with more life wins
    /// the round, player 1 on a tie. The training room has no time limit.
    /// </summary>
    public static void TimeOut()
    {
        if (Fighter(1) == null) return;

        if (gameMode == GameMode.TrainingRoom) {
            Debug.LogWarning("[UFE] The training room has no time limit.");
            return;
        }

        if (battleGUI != null) {
            battleGUI.OnTimer(0);
            battleGUI.OnTimeOver();
        }

        CharacterInfo player1 = GetPlayer1();
        CharacterInfo player2 = GetPlayer2();

        if (player1.currentLifePoints >= player2.currentLifePoints) {
            EndRound(player1, player2);
        } else {
            EndRound(player2, player1);
        }
    }

    /// <summary><c>UFE Disconnect</c>: the network peer went away; shows the connection lost screen.</summary>
    public static void Disconnect()
    {
        if (!networkGame) {
            Debug.LogWarning("[UFE] Not in a network game.");
            return;
        }

        networkGame = false;
        roundOn = false;
        ShowScreen(config.gameGUI.connectionLostScreen);
    }

    // ---- Engine ----

    /// <summary>Shows the main menu screen: the engine's first screen in the fight scene.</summary>
    internal static void Start()
    {
        ShowScreen(config.gameGUI.mainMenuScreen);
    }

    /// <summary>One frame: runs the delayed actions that are due (not while paused) and the screens' DoFixedUpdate.</summary>
    internal static void Tick(float deltaTime)
    {
        List<DelayedAction> actions = delayedSynchronizedActions;

        if (!paused) {
            foreach (DelayedAction delayedAction in actions.ToArray()) {
                delayedAction.time -= deltaTime;

                if (delayedAction.time <= 0) {
                    actions.Remove(delayedAction);
                    delayedAction.action();
                }
            }
        }

        if (battleGUI != null) {
            battleGUI.DoFixedUpdate();
        }

        if (currentScreen != null) {
            currentScreen.DoFixedUpdate();
        }
    }

    private static void StartNetworkGame(string address)
    {
        gameMode = GameMode.NetworkGame;

        if (networkGame && hostAddress == address) {
            return;
        }

        networkGame = true;
        hostAddress = address;
        ShowScreen(config.gameGUI.characterSelectionScreen);
    }

    private static UFEScreen Spawn(UFEScreen prefab)
    {
        return driver != null ? UnityEngine.Object.Instantiate(prefab, driver.transform) : UnityEngine.Object.Instantiate(prefab);
    }

    private static void HideBattleGUI()
    {
        if (battleGUI != null) {
            battleGUI.OnHide();
            UnityEngine.Object.Destroy(battleGUI.gameObject);
        }

        battleGUI = null;
    }

    /// <summary>The fighter of player 1 or 2 while a round is fought and the game is not paused, else null.</summary>
    private static CharacterInfo Fighter(int player)
    {
        if (!roundOn || paused) {
            Debug.LogWarning(paused ? "[UFE] The game is paused." : "[UFE] No round is being fought.");
            return null;
        }

        if (player != 1 && player != 2) {
            Debug.LogWarning("[UFE] Player must be 1 or 2.");
            return null;
        }

        return player == 1 ? GetPlayer1() : GetPlayer2();
    }

    private static CharacterInfo Opponent(CharacterInfo player)
    {
        return player == GetPlayer1() ? GetPlayer2() : GetPlayer1();
    }

    private static MoveInfo FirstAttackMove(CharacterInfo player)
    {
        MoveInfo[] attackMoves = player.moves.Length > 0 ? player.moves[0].attackMoves : null;
        return attackMoves != null && attackMoves.Length > 0 ? attackMoves[0] : null;
    }

    /// <summary>Sets a fighter's life; at 0 the fighter is knocked out (the K.O. alert) and loses the round, except in the training room, where life refills.</summary>
    private static void ChangeLife(CharacterInfo player, float lifePoints)
    {
        player.currentLifePoints = lifePoints;

        if (battleGUI != null) {
            battleGUI.OnLifePointsChange(lifePoints, player);
        }

        if (lifePoints > 0) {
            return;
        }

        if (gameMode == GameMode.TrainingRoom) {
            ChangeLife(player, player.lifePoints);
            return;
        }

        if (battleGUI != null) {
            battleGUI.OnNewAlert(config.selectedLanguage.ko, null);
        }

        EndRound(Opponent(player), player);
    }

    /// <summary>Ends the round (OnRoundEnd); after a delay the next round begins, or the game ends once a fighter has won most rounds.</summary>
    private static void EndRound(CharacterInfo winner, CharacterInfo loser)
    {
        roundOn = false;

        if (battleGUI != null) {
            battleGUI.OnRoundEnd(winner, loser);
        }

        int wins = winner == GetPlayer1() ? ++player1Wins : ++player2Wins;
        bool gameWon = wins > config.roundOptions.totalRounds / 2;

        Debug.LogFormat("[UFE] Round {0}: {1} wins.", config.currentRound, winner.characterName);

        delayedSynchronizedActions.Add(new DelayedAction(() => {
            if (gameWon) {
                EndGame(winner, loser);
            } else {
                NextRound();
            }
        }, RoundEndDelay));
    }

    private static void NextRound()
    {
        config.currentRound++;

        foreach (CharacterInfo player in new[] { GetPlayer1(), GetPlayer2() }) {
            player.currentLifePoints = player.lifePoints;
        }

        player1Controls.comboHits = 0;
        player2Controls.comboHits = 0;
        roundOn = true;

        if (battleGUI != null) {
            battleGUI.OnRoundBegin(config.currentRound);
            battleGUI.OnTimer(config.roundOptions.timer);
        }
    }

    /// <summary>Ends the game (OnGameEnds, the battle GUI's OnGameEnd), then replaces the battle GUI with the after-battle screen.</summary>
    private static void EndGame(CharacterInfo winner, CharacterInfo loser)
    {
        Debug.LogFormat("[UFE] Game over: {0} wins.", winner.characterName);

        OnGameEnds?.Invoke(winner, loser);

        if (battleGUI != null) {
            battleGUI.OnGameEnd(winner, loser);
        }

        HideBattleGUI();
        ShowScreen(config.gameGUI.versusModeAfterBattleScreen);
    }
}

/// <summary>An action UFE runs once its time (seconds of unpaused game time) has passed.</summary>
public class DelayedAction
{
    internal Action action;
    internal float time;

    internal DelayedAction(Action action, float time)
    {
        this.action = action;
        this.time = time;
    }
}

/// <summary>The engine's object in the fight scene: shows the first screen and runs UFE's frames.</summary>
internal sealed class UFEDriver : MonoBehaviour
{
    private void Start()
    {
        UFE.Start();
    }

    private void Update()
    {
        UFE.Tick(Time.deltaTime);
    }
}
