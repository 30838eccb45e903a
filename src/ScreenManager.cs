using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions.System.Colections;

/// <summary>
/// Screen manager, no pun intended
/// </summary>
[Prefab("ScreenManager")]
public class ScreenManager : Singleton<ScreenManager>
{    
    /// <summary>
    /// The transition time
    /// </summary>
    [Space]
    public float transitionTime = 0.50f;

    /// <summary>
    /// The screens that will be managed by this script
    /// </summary>
    [SerializeField] private List<BaseScreen> screens;

    /// <summary>
    /// The decorations that will be managed by this script
    /// </summary>
    [SerializeField] private List<BaseDecoration> decorations;

    /// <summary>
    /// Defines the initial screen index
    /// </summary>
    [SerializeField] private int initialScreenIndex;

    /// <summary>
    /// The current screen index
    /// </summary>
    private int currentScreenIndex = -1;

    /// <summary>
    /// The reference to the current screen object
    /// </summary>
    private BaseScreen currentScreen;

    /// <summary>
    /// The previous screen index
    /// </summary>
    private int previousScreenIndex = -1;

    /// <summary>
    /// Is a transition taking place?
    /// </summary>
    private bool transitioning = false;

    private bool interactable = true;
    /// <summary>
    /// Gets or sets the interactability of the screens
    /// </summary>
    public bool Interactable
    {
        get
        {
            return interactable;
        }
        set
        {
            interactable = value;
            // Applies the flag to every screen, hidden ones included, so they agree when shown.
            foreach (BaseScreen screen in screens)
            {
                screen.Interactable = value;
            }
        }
    }

    /// <summary>
    /// Screen switch event, returns new screen index
    /// </summary>
    public event Action<int> OnScreenSwitch = delegate { };

    /// <summary>
    /// Initial prep
    /// </summary>
    public void Start()
    {
        foreach (BaseScreen screen in screens)
        {
            screen.gameObject.SetActive(false);
        }
        foreach (BaseDecoration decoration in decorations)
        {
            decoration.gameObject.SetActive(true);
        }
        // The first switch has no transition delay.
        StartCoroutine(StartSwitchingToScreen(initialScreenIndex, 0.0f));
    }

    public T GetDecorationOfType<T>() where T : BaseDecoration
    {
        foreach (BaseDecoration decoration in decorations)
        {
            // Exact type match only, so subclasses of T are not found; returns null when nothing
            // matches.
            if (decoration.GetType() == typeof(T))
            {
                return (T)decoration;
            }
        }
        return null;
    }

    public T GetScreenOfType<T>() where T : BaseScreen
    {
        foreach (BaseScreen screen in screens)
        {
            // Exact type match only; returns null when nothing matches.
            if (screen.GetType() == typeof(T))
            {
                return (T)screen;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the initial screen
    /// </summary>
    /// <param name="screenIndex">The screen index that will be used as the initial screen</param>
    public void SetInitialScreen(int screenIndex)
    {
        if (!screens.IndexIsValid(screenIndex))
        {
            throw new ArgumentOutOfRangeException("screenIndex");
        }
        initialScreenIndex = screenIndex;
    }

    /// <summary>
    /// Sets the initial screen based on the given type
    /// </summary>
    public void SetInitialScreen<T>() where T : BaseScreen
    {
        // Leaves the initial index unchanged when no screen matches T.
        for (int i = 0; i < screens.Count; i++)
        {
            BaseScreen screen = screens[i];
            if (screen.GetType() == typeof(T))
            {
                initialScreenIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Switches to the specific screen index
    /// </summary>
    public void SwitchToScreen(int screenIndex)
    {
        if (!screens.IndexIsValid(screenIndex))
        {
            throw new ArgumentOutOfRangeException("screenIndex");
        }
        // Switch requests made during a transition are dropped, not queued.
        if (!transitioning)
        {
            StartCoroutine(StartSwitchingToScreen(screenIndex, transitionTime));
        }
    }

    /// <summary>
    /// Switches to the screen of the given type
    /// </summary>
    public void SwitchToScreen<T>() where T : BaseScreen
    {
        // Does nothing when no screen of type T exists.
        for (int i = 0; i < screens.Count; i++)
        {
            BaseScreen screen = screens[i];
            if (screen.GetType() == typeof(T))
            {
                this.SwitchToScreen(i);
                break;
            }
        }
    }

    /// <summary>
    /// Switches to the previous screen, if possible
    /// </summary>
    public void SwitchToPreviousScreen()
    {
        if (!transitioning && screens.IndexIsValid(previousScreenIndex))
        {
            StartCoroutine(StartSwitchingToScreen(previousScreenIndex, transitionTime));
        }
    }

    /// <summary>
    /// Starts and handles the screen switching
    /// </summary>
    /// <param name="screenIndex">The screen index to switch to</param>
    /// <param name="transitionTime">The time it will take for the animation between screens</param>
    private IEnumerator StartSwitchingToScreen(int screenIndex, float transitionTime)
    {
        foreach (BaseDecoration decoration in decorations)
        {
            // Decorations switch at once, before the old screen finishes hiding.
            if (decoration.VisibleInScreen(screenIndex))
            {
                decoration.Show();
            }
            else
            {
                decoration.Hide();
            }
        }
        // Switching to the current screen only refreshes decorations.
        if (currentScreenIndex != screenIndex)
        {
            // Going back twice returns to the same screen, since each switch overwrites the
            // previous index.
            previousScreenIndex = currentScreenIndex;
            if (screens.IndexIsValid(currentScreenIndex))
            {
                currentScreen = screens[currentScreenIndex];
            }
            currentScreenIndex = screenIndex;
            // Set before the wait so requests during the transition are ignored.
            transitioning = true;
            if (currentScreen != null)
            {
                currentScreen.Hide();
            }
            // The old screen hides while the new one waits, for transitionTime seconds (the first
            // switch, with none, completes at once).
            if (transitionTime > 0.0f)
            {
                yield return new WaitForSeconds(transitionTime);
            }
            screens[screenIndex].Show();
            currentScreen = screens[screenIndex];
            OnScreenSwitch(screenIndex);
            transitioning = false;
        }
    }
}
