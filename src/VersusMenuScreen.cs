/*
 * Turns a menu item index into one of its events: 0 survival, 1 arcade, 2 online through a popup,
 * and any other index back. The popup's create and join choices are forwarded as host or client
 * requests, so listeners subscribe only to this screen's events.
 */
using System;
using UnityEngine;

/// <summary>
/// Screen with the options to play versus cpu or called player (online or local).
/// </summary>
public class VersusMenuScreen : BaseScreen
{
    #region Events
    public event Action OnSurvivalButtonPressed = () => { };
    public event Action OnArcadeButtonPressed = () => { };
    public event Action OnBackButtonPressed = () => { };
    public event Action OnMultiplayerHostRequest = () => { };
    public event Action OnMultiplayerClientRequest = () => { };
    #endregion

    public void VersusMenuItemClick(int itemIndex)
    {
        switch (itemIndex)
        {
            case 0: OnSurvivalButtonPressed(); break;
            case 1: OnArcadeButtonPressed(); break;
            case 2:
                // Handlers are attached to the popup shown for this click, so its create and join
                // responses reach OnMultiplayerHostRequest and OnMultiplayerClientRequest.
                OnlineModePopup popup = PopupManager.Instance.ShowPopup<OnlineModePopup>();
                popup.OnCreateGameRequest += OnCreateGameRequest;
                popup.OnJoinToGameRequest += OnJoinToGameRequest;
                break;
            default: OnBackButtonPressed(); break;
        }
    }

    private void OnCreateGameRequest()
    {
        OnMultiplayerHostRequest();
    }

    private void OnJoinToGameRequest()
    {
        OnMultiplayerClientRequest();
    }
}
