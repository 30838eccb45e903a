// Stand-in for the Universal Fighting Engine's fighter types: CharacterInfo, its move sets, MoveInfo, HitBox, ControlsScript.
using System;
using UnityEngine;

/// <summary>A fighter: looks, life and gauge, and its moves.</summary>
public class CharacterInfo : ScriptableObject
{
    public string characterName;
    public Texture2D profilePictureSmall;
    public Texture2D profilePictureBig;
    public GameObject characterPrefab;
    public Avatar avatar;

    public int lifePoints = 1000;
    public float currentLifePoints;
    public float currentGaugePoints;
    public int maxGaugePoints = 1000;

    /// <summary>1 or 2, set when the fighter is made player 1 or 2.</summary>
    public int playerNum;

    public MoveSetData[] moves = { new MoveSetData() };
}

[Serializable]
public class MoveSetData
{
    public BasicMoves basicMoves = new BasicMoves();
    public MoveInfo cinematicIntro;
    public MoveInfo[] attackMoves = new MoveInfo[0];
}

[Serializable]
public class BasicMoves
{
    public BasicMoveInfo idle = new BasicMoveInfo();
    public BasicMoveInfo moveForward = new BasicMoveInfo();
    public BasicMoveInfo jumpStraight = new BasicMoveInfo();
    public BasicMoveInfo crouching = new BasicMoveInfo();
}

[Serializable]
public class BasicMoveInfo
{
    public AnimationClip clip1;
    public AnimationClip clip2;
}

public enum BasicMoveReference
{
    Crouching,
    JumpBack,
    JumpForward,
    JumpStraight
}

/// <summary>An attack move.</summary>
public class MoveInfo : ScriptableObject
{
    public string description;
    public FrameLink[] frameLinks = new FrameLink[0];
    public MoveInfo[] previousMoves = new MoveInfo[0];
}

[Serializable]
public class FrameLink
{
    /// <summary>Moves that may follow within this link's frames.</summary>
    public MoveInfo[] linkableMoves = new MoveInfo[0];
}

/// <summary>The hit box a hit or block came through.</summary>
public class HitBox
{
}

/// <summary>A fighter in play: its CharacterInfo, its opponent and the hits it has taken in a row.</summary>
public class ControlsScript
{
    public CharacterInfo myInfo;
    public ControlsScript opControlsScript;
    public int comboHits;
}
