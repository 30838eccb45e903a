// Stand-in for the Universal Fighting Engine's configuration asset (GlobalInfo with its option classes, StageOptions, GameMode).
using System;
using UnityEngine;

/// <summary>The engine's configuration: fighters, stages, rounds, texts and the screen prefabs it shows.</summary>
public class GlobalInfo : ScriptableObject
{
    public CharacterInfo[] characters = new CharacterInfo[0];
    public StageOptions[] stages = new StageOptions[0];
    public RoundOptions roundOptions = new RoundOptions();
    public LanguageOptions selectedLanguage = new LanguageOptions();
    public GUIOptions gameGUI = new GUIOptions();

    /// <summary>The fighters of the current game, set by UFE.SetPlayer1/SetPlayer2.</summary>
    public CharacterInfo player1Character;
    public CharacterInfo player2Character;

    /// <summary>The round being fought, from 1.</summary>
    public int currentRound;
}

[Serializable]
public class RoundOptions
{
    /// <summary>Rounds of a game: the first to win more than half of them wins the game.</summary>
    public int totalRounds = 3;

    /// <summary>Seconds a round lasts, as the timer shows it.</summary>
    public float timer = 99;
}

[Serializable]
public class LanguageOptions
{
    /// <summary>Alerts; %round%, %combo% and %character% are filled in by the battle GUI.</summary>
    public string round = "Round %round%";
    public string finalRound = "Final Round";
    public string combo = "%combo% Hits";
    public string ko = "K.O.";
}

[Serializable]
public class GUIOptions
{
    public bool hasGauge = true;

    /// <summary>Screen prefabs, shown by UFE in the engine's order.</summary>
    public MainMenuScreen mainMenuScreen;
    public CharacterSelectionScreen characterSelectionScreen;
    public BattleGUI battleGUI;
    public PauseScreen pauseScreen;
    public VersusModeAfterBattleScreen versusModeAfterBattleScreen;
    public ConnectionLostScreen connectionLostScreen;
}

[Serializable]
public class StageOptions
{
    public string stageName;
    public GameObject prefab;
    public Texture2D screenshot;
    public AudioClip music;
    public float leftBoundary;
    public float rightBoundary;
    public float groundFriction;
}

public enum GameMode
{
    VersusMode,
    TrainingRoom,
    NetworkGame
}
