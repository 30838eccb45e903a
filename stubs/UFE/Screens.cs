// Stand-in for the Universal Fighting Engine's screens: UFEScreen, BattleGUI and the menu, pause and after-battle screens.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>A screen UFE shows: it calls OnShow after making it, OnHide before destroying it, and DoFixedUpdate every frame.</summary>
public class UFEScreen : MonoBehaviour
{
    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void DoFixedUpdate()
    {
    }

    /// <summary>Moves the highlight with the pad; there is no pad here, so nothing moves.</summary>
    public virtual void DefaultNavigationSystem(AudioClip moveCursorSound, AudioClip selectSound, AudioClip cancelSound)
    {
    }

    /// <summary>The first Selectable on the screen, or null.</summary>
    public GameObject FindFirstSelectable()
    {
        Selectable selectable = GetComponentInChildren<Selectable>();
        return selectable != null ? selectable.gameObject : null;
    }

    /// <summary>Marks an option as highlighted; nothing is drawn here.</summary>
    public virtual void HighlightOption(GameObject option, BaseEventData pointerEventData)
    {
    }
}

/// <summary>The fight's GUI. UFE calls these handlers on the battle GUI it shows.</summary>
public class BattleGUI : UFEScreen
{
    [Serializable]
    public class PlayerGUI
    {
        public CharacterInfo character;
    }

    public PlayerGUI player1 = new PlayerGUI();
    public PlayerGUI player2 = new PlayerGUI();

    protected internal virtual void OnGameBegin(CharacterInfo player1, CharacterInfo player2, StageOptions stage)
    {
        this.player1.character = player1;
        this.player2.character = player2;
    }

    protected internal virtual void OnGameEnd(CharacterInfo winner, CharacterInfo loser)
    {
    }

    protected internal virtual void OnRoundBegin(int roundNumber)
    {
    }

    protected internal virtual void OnRoundEnd(CharacterInfo winner, CharacterInfo loser)
    {
    }

    protected internal virtual void OnLifePointsChange(float newLifePoints, CharacterInfo player)
    {
    }

    protected internal virtual void OnTimer(float time)
    {
    }

    protected internal virtual void OnTimeOver()
    {
    }

    protected internal virtual void OnNewAlert(string msg, CharacterInfo player)
    {
    }
}

public class MainMenuScreen : UFEScreen
{
}

public class CharacterSelectionScreen : UFEScreen
{
    public AudioClip selectSound;
    public AudioClip cancelSound;
}

public class PauseScreen : UFEScreen
{
}

public class VersusModeAfterBattleScreen : UFEScreen
{
}

public class ConnectionLostScreen : UFEScreen
{
}
