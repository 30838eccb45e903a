/*
 * Runs the online lobby scene. It starts either the host or the client adapter, according to
 * GameManager.Instance.isNetworkHost, and moves the screens through searching, fighter pick, stage
 * pick (host only) and waiting. A connection sends both sides from the sync screen to fighter
 * pick. The host then picks a stage and sends its ready message, while the client sends its
 * fighter and waits. Each side polls its own ready flag in a coroutine and then asks FightManager
 * for the fight, whose readiness loads the preloader scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnlineMenuSceneManager : MonoBehaviour
{
  [SerializeField]
  private bool forceHost;
  [SerializeField]
  private bool forceClient;

  private GameHost gameHost;
  private GameClient gameClient;
  private bool isHostReady;
  private bool isClientReady;

  private bool IsModeForced { get { return forceHost || forceClient; } }

  private void Awake()
  {
    InitializeNetworkAdapter();

    // Screen handlers are attached before the initial screen is set and its timeout started, so a
    // timeout or cancel on the first screen is handled.
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().OnSyncCancel += SyncScreen_OnSyncCancel;
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().OnSyncTimeOut += SyncScreen_OnSyncTimeOut;
    ScreenManager.Instance.GetScreenOfType<CharacterPickScreen>().OnBackButtonPress += CharacterPickScreen_OnBackButtonPress;
    ScreenManager.Instance.GetScreenOfType<CharacterPickScreen>().OnContinueButtonPress += CharacterPickScreen_OnContinueButtonPress;
    ScreenManager.Instance.GetScreenOfType<StagePickScreen>().OnBackButtonPress += StagePickScreen_OnBackButtonPress;
    ScreenManager.Instance.GetScreenOfType<StagePickScreen>().OnContinueButtonPress += StagePickScreen_OnContinueButtonPress;

    ScreenManager.Instance.SetInitialScreen<SyncScreen>();
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().TitleText = Localization.GetString("OnlineMenu.Searching");
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().StartTimeOut();
    
    GameManager.Instance.FightManager.OnFightPreparationReady += OnFightPreparationReadied;
    GameManager.Instance.FightManager.OnFightPreparationFail += OnFightPreparationFailed;
  }

  private void OnDestroy()
  {
    if (GameManager.Instance != null)
    {
      GameManager.Instance.FightManager.OnFightPreparationReady -= OnFightPreparationReadied;
      GameManager.Instance.FightManager.OnFightPreparationFail -= OnFightPreparationFailed;
    }

    // Handlers of both adapters are removed although only one side subscribed; removing a handler
    // that was never added leaves a C# event unchanged.
    gameHost.OnClientConnected -= GameHost_OnClientConnected;
    gameHost.OnClientDisconnected -= GameHost_OnClientDisconnected;
    gameHost.OnClientReady -= GameHost_OnClientReady;
    gameClient.OnHostConnect -= GameClient_OnHostConnect;
    gameClient.OnHostDisconnect -= GameClient_OnHostDisconnect;
    gameClient.OnHostReady -= GameClient_OnHostReadyReceive;
  }

  private void InitializeNetworkAdapter()
  {
    gameHost = GameManager.Instance.GameHost;
    gameClient = GameManager.Instance.GameClient;

    // Only one adapter is initialized; the other stays idle, and its Deinitialize in
    // ReturnToMainMenu finds nothing to stop.
    if (GameManager.Instance.isNetworkHost)
    {
      InitializeHost();
    }
    else
    {
      InitializeClient();
    }
  }

  private void InitializeClient()
  {
    gameClient.Initialize();

    Debug.Log("Client initialized.");

    gameClient.OnHostConnect += GameClient_OnHostConnect;
    gameClient.OnHostDisconnect += GameClient_OnHostDisconnect;
    gameClient.OnHostReady += GameClient_OnHostReadyReceive;
  }

  private void InitializeHost()
  {
    gameHost.Initialize();

    Debug.Log("Host initialized.");

    gameHost.OnClientConnected += GameHost_OnClientConnected;
    gameHost.OnClientDisconnected += GameHost_OnClientDisconnected;
    gameHost.OnClientReady += GameHost_OnClientReady;
  }

  private void NotifyAndReturnToMainMenu(string title, string caption)
  {
    var messageBoxPopup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
    messageBoxPopup.TitleText = title;
    messageBoxPopup.CaptionText = caption;
    messageBoxPopup.ButtonText = Localization.GetString("UI.Button.ReturnToMain");
    // The scene is left only after the player closes the popup, not when it appears.
    messageBoxPopup.OnPopupClose += ReturnToMainMenu;
  }

  private void ReturnToMainMenu()
  {
    // Both adapters are deinitialized regardless of role; each Deinitialize checks its own state
    // first.
    gameHost.Deinitialize();
    gameClient.Deinitialize();

    GameManager.Instance.mainMenuInitialScreen = GameScreen.Main;
    SceneManager.LoadScene("MainMenu");
  }

  #region UI interaction
  private void SyncScreen_OnSyncCancel()
  {
    ReturnToMainMenu();
  }

  private void SyncScreen_OnSyncTimeOut()
  {
    NotifyAndReturnToMainMenu("Time out error", "The waiting time has been exceeded.");
  }

  private void CharacterPickScreen_OnBackButtonPress()
  {
    var yesNoPopup = PopupManager.Instance.ShowPopup<YesNoPopup>();
    yesNoPopup.TitleText = Localization.GetString("Popup.LeaveOnline.Title");
    yesNoPopup.CaptionText = Localization.GetString("Popup.LeaveOnline.Caption");
    yesNoPopup.NegativeButtonText = Localization.GetString("UI.Button.Leave");
    yesNoPopup.PositiveButtonText = Localization.GetString("UI.Button.Stay");
    yesNoPopup.OnNegativeResponse += Popup_OnNegativeResponse;
  }

  /// <summary>
  /// The host goes on to stage selection and sends nothing yet. The client has no stage to pick, so
  /// it sends its fighter at once and starts waiting for the host's fighter and stage.
  /// </summary>
  private void CharacterPickScreen_OnContinueButtonPress(int characterIdentifier)
  {
    if (GameManager.Instance.isNetworkHost)
    {
      gameHost.LocalCharacterId = characterIdentifier;
      ScreenManager.Instance.SwitchToScreen<StagePickScreen>();
    }
    else
    {
      gameClient.LocalCharacterId = characterIdentifier;
      gameClient.SendReadyMessage();
      // This coroutine keeps running until GameClient reports the host ready; the screen switch
      // below does not stop it.
      StartCoroutine(StartWaitingForHost());
      ScreenManager.Instance.SwitchToScreen<SyncScreen>();
    }
  }

  private void StagePickScreen_OnBackButtonPress()
  {
    ScreenManager.Instance.SwitchToScreen<CharacterPickScreen>();
  }

  /// <summary>
  /// Only the host reaches this screen. Its fighter and stage go out together in one message. If
  /// the client's fighter arrived earlier, isClientReady is already true and the coroutine requests
  /// the fight on its first run.
  /// </summary>
  private void StagePickScreen_OnContinueButtonPress(int stageIdentifier)
  {
    gameHost.StageId = stageIdentifier;
    gameHost.SendReadyMessage();
    StartCoroutine(StartWaitingForClient());
    ScreenManager.Instance.SwitchToScreen<SyncScreen>();
  }
  #endregion

  #region Fight manager events
  private void OnFightPreparationFailed(string obj)
  {
    NotifyAndReturnToMainMenu("Error", obj);
  }

  private void OnFightPreparationReadied()
  {
    SceneManager.LoadScene("UFEPreloader");
  }
  #endregion

  #region Network events
  #region Popups
  private void Popup_OnNegativeResponse()
  {
    ReturnToMainMenu();
  }
  #endregion

  private void GameHost_OnClientDisconnected()
  {
    NotifyAndReturnToMainMenu(Localization.GetString("Popup.ConnectionLost.Title"), Localization.GetString("Popup.ConnectionLost.Caption"));
  }

  private void GameHost_OnClientConnected()
  {
    // Both roles run the same steps on connection: the searching title is cleared and the timeout
    // stopped before fighter pick is shown.
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().TitleText = string.Empty;
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().StopTimeOut();
    ScreenManager.Instance.SwitchToScreen<CharacterPickScreen>();
  }

  private void GameHost_OnClientReady()
  {
    // Read by StartWaitingForClient, which polls it each frame.
    isClientReady = true;
  }

  private void GameClient_OnHostReadyReceive()
  {
    // Read by StartWaitingForHost, which polls it each frame.
    isHostReady = true;
  }

  private void GameClient_OnHostDisconnect()
  {
    NotifyAndReturnToMainMenu(Localization.GetString("Popup.ConnectionLost.Title"), Localization.GetString("Popup.ConnectionLost.Caption"));
  }

  private void GameClient_OnHostConnect()
  {
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().TitleText = string.Empty;
    ScreenManager.Instance.GetScreenOfType<SyncScreen>().StopTimeOut();
    ScreenManager.Instance.SwitchToScreen<CharacterPickScreen>();
  }
  #endregion

  private IEnumerator StartWaitingForHost()
  {
    while (!isHostReady)
    {
      yield return null;
    }

    GameManager.Instance.FightManager.SetFoeRegularLevel();
    // RequestFight gets the host's fighter first on both sides: here the remote fighter is the
    // host's, while StartWaitingForClient passes its local one first, then the client's, then the
    // stage.
    GameManager.Instance.FightManager.RequestFight(gameClient.RemoteCharacterId, gameClient.LocalCharacterId, gameClient.StageId);
  }

  private IEnumerator StartWaitingForClient()
  {
    while (!isClientReady)
    {
      yield return null;
    }

    GameManager.Instance.FightManager.SetFoeRegularLevel();
    GameManager.Instance.FightManager.RequestFight(gameHost.LocalCharacterId, gameHost.RemoteCharacterId, gameHost.StageId);
  }
}
