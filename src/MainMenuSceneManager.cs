using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using PriledexSystem;
using Extensions.System;
using Extensions.System.Colections;
using Extensions.UnityEngine;
using Belriro.UnityEngine.Time;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuSceneManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip uiBeep;

    [SerializeField]
    private AudioClip uiContinue;

    [SerializeField]
    private AudioClip uiBack;

    [SerializeField]
    private AudioClip menuMusic;

    private int selectedCharacterForPlayer1;

    private int selectedCharacterForPlayer2;

    private int nextChapterId;

    #region Monobehaviours
    private void Awake()
    {
        SubscribeToEvents();
        FieldInfo fld = typeof(UFE).GetField("delayedSynchronizedActions", BindingFlags.NonPublic | BindingFlags.Static);
        // Replaces the engine's private static list of delayed synchronized actions with an empty
        // one, so that actions queued by a previous fight scene do not survive into this menu. The
        // field name is looked up by string at runtime, so renaming it in the engine makes fld
        // null and throws here.
        fld.SetValue(null, new List<DelayedAction>());

        // Saves the persistent data as soon as the menu loads, so progress from a fight that just
        // ended is written before anything else can change it.
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);

        // The main menu interstitial is only shown to players who have never made a real purchase.
        if(Singleton<GameManager>.Instance.PersistentData.realPurchaseMade == false)
            Singleton<GameManager>.Instance.AdsManager.ShowMainMenuInterstitial();

        // Setup sounds and music
        Singleton<AudioManager>.Instance.AmbientSoundMuted = !Singleton<GameManager>.Instance.PersistentData.soundOn;
        Singleton<AudioManager>.Instance.MusicMuted = !Singleton<GameManager>.Instance.PersistentData.musicOn;
        // The engine's volumes are either 1 or 0, mirroring the on/off settings, and are set apart
        // from the audio manager's mute flags, so both systems have to be kept in step.
        UFE.SetMusicVolume(Singleton<GameManager>.Instance.PersistentData.musicOn ? 1f : 0f);
        UFE.SetSoundFXVolume(Singleton<GameManager>.Instance.PersistentData.soundOn ? 1f : 0f);
        Singleton<AudioManager>.Instance.PlayMusic(menuMusic);

        // Register ScreenManager callbacks
        ScreenManager screenManager = Singleton<ScreenManager>.Instance;

        // Each handler subscribed below lives on a screen owned by the screen manager. Only the
        // events in SubscribeToEvents are removed again in OnDestroy.
        screenManager.GetScreenOfType<SplashScreen>().OnPointerUp              += SplashScreen_OnPointerUp;

        screenManager.GetScreenOfType<MainScreen>().OnVersusModeButtonPress    += MainScreen_VersusModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnStoryModeButtonPress     += MainScreen_StoryModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnTrainingModeButtonPress  += MainScreen_TrainingModeButtonPressed;
        screenManager.GetScreenOfType<MainScreen>().OnCollectionButtonPress    += MainScreen_CollectionButtonPressed;

        screenManager.GetScreenOfType<VersusMenuScreen>().OnSurvivalButtonPressed              += VersusMenuScreen_OnSurvivalButtonPressed;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnArcadeButtonPressed                += VersusMenuScreen_OnArcadeButtonPressed;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnMultiplayerHostRequest             += VersusMenuScreen_OnMultiplayerHostRequested;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnMultiplayerClientRequest           += VersusMenuScreen_OnMultiplayerClientRequested;
        screenManager.GetScreenOfType<VersusMenuScreen>().OnBackButtonPressed                  += VersusMenuScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<StoryChapterSelectionScreen>().OnBackButtonPress         += OnStoryChapterSelectionScreen_BackButtonPressed;
        screenManager.GetScreenOfType<StoryChapterSelectionScreen>().OnContinueConfirm         += OnStoryChapterSelectionScreen_ContinueConfirmed;

        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnReturnButtonPress        += OnStoryChapterProgressScreen_ReturnButtonPressed;
        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnBattleButtonPress        += OnStoryChapterProgressScreen_BattleButtonPressed;
        screenManager.GetScreenOfType<StoryChapterProgressScreen>().OnCurrentStoryChapterEnd   += OnStoryChapterProgressCurrent_StoryChapterEnded;

        screenManager.GetScreenOfType<CollectionScreen>().OnUnlockButtonPress                  += CollectionScreen_OnUnlockButtonPressed;
        screenManager.GetScreenOfType<CollectionScreen>().OnBackButtonPress                    += CollectionScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<GymScreen>().OnPracticeButtonPressed                     += GymScreen_OnPracticeButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnTrainButtonPressed                        += GymScreen_OnTrainButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnTrainSkipButtonPressed                    += GymScreen_OnTrainSkipButtonPressed;
        screenManager.GetScreenOfType<GymScreen>().OnBackButtonPressed                         += GymScreen_OnBackButtonPressed;

        screenManager.GetScreenOfType<CharacterTrainScreen>().OnBackButtonPress                += CharacterTrainScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<CharacterTrainScreen>().OnTrainButtonPress               += CharacterTrainScreen_OnTrainButtonPressed;

        screenManager.GetScreenOfType<StoryVictoryScreen>().OnContinuePress                    += StoryVictoryScreen_OnContinuePress;

        screenManager.GetScreenOfType<CharacterPickScreen>().OnBackButtonPress                 += CharacterPickScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<CharacterPickScreen>().OnContinueButtonPress             += CharacterPickScreen_OnContinueButtonPressed;

        screenManager.GetScreenOfType<TeamPickScreen>().OnBackButtonPress                      += OnTeamScreenBackButtonPressed;
        screenManager.GetScreenOfType<TeamPickScreen>().OnContinueButtonPress                  += OnTeamScreenContinueButtonPressed;

        screenManager.GetScreenOfType<StagePickScreen>().OnBackButtonPress                     += StagePickScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<StagePickScreen>().OnContinueButtonPress                 += StagePickScreen_OnContinueButtonPressed;

        screenManager.GetScreenOfType<ShopScreen>().OnBackButtonPress                          += ShopScreen_OnBackButtonPressed;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForEnergyRequest                    += ShopScreen_OnVideoForEnergyRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForGemsRequest                      += ShopScreen_OnVideoForGemsRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForPuRequest                        += ShopScreen_OnVideoForPuRequested;
        screenManager.GetScreenOfType<ShopScreen>().OnVideoForHealthRequest                    += ShopScreen_OnVideoForHealthRequested;

        screenManager.GetDecorationOfType<UpperBarDecoration>().OnSettingsButtonPressed        += OnSettingsButtonPressed;
        screenManager.GetDecorationOfType<UpperBarDecoration>().OnShopButtonPressed            += OnShopButtonPressed;

        // Set the initial screen to what the game manager says it should be.
        // Special consideration should be taken for instances of the main menu 
        // when an online game was closed and a client has to be started again.
        switch(Singleton<GameManager>.Instance.mainMenuInitialScreen)
        {
            // Any value of mainMenuInitialScreen not listed here leaves the initial screen unset
            // by this switch.
            case GameScreen.Splash:
                screenManager.SetInitialScreen<SplashScreen>();
                break;
            case GameScreen.Main:
                screenManager.SetInitialScreen<MainScreen>();
                break;
            case GameScreen.CharacterSelection:
                screenManager.SetInitialScreen<CharacterPickScreen>();
                break;
            case GameScreen.TeamSelection:
                screenManager.SetInitialScreen<TeamPickScreen>();
                break;
            case GameScreen.StoryChapterSelection:
                screenManager.SetInitialScreen<StoryChapterSelectionScreen>();
                break;
            case GameScreen.StoryProgress:
                // The story progress screen is refreshed from the story mode manager before it is
                // shown, because that manager may have been initialized in a previous scene (see
                // OnNextChapterRequested).
                screenManager.GetScreenOfType<StoryChapterProgressScreen>().UpdateFromStoryModeManager();
                screenManager.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
                screenManager.SetInitialScreen<StoryChapterProgressScreen>();
                break;
        }

        // Ensure connections are closed
        Singleton<GameManager>.Instance.GameHost.Deinitialize();
        // Host and client are deinitialized every time the menu loads, so returning from an online
        // session never leaves a connection open.
        Singleton<GameManager>.Instance.GameClient.Deinitialize();

        // Process level ups
        ManageLevelUps();

        // Start train checking
        StartCoroutine(StartCheckingTrainedCharacter());

        // Check if on Switch
        if(Time.realtimeSinceStartup > 600f && !Singleton<SwitchToAuthManager>.Instance.alreadyAsked && Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The flag is set before the check, so the prompt is asked at most once per app
            // session. It is only asked after 600 seconds of real play time and only when a
            // network is reachable.
            Singleton<SwitchToAuthManager>.Instance.alreadyAsked = true;
            Singleton<SwitchToAuthManager>.Instance.CheckIfConnectedToAuth();
        }
        // After 200 seconds of real time, every load of this menu without a network shows the
        // internet popup again. No flag limits it to once.
        if(Time.realtimeSinceStartup > 200f && Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<PopupManager>.Instance.ShowPopup<InternetCheckPopup>();
        }
    }

    private void OnDestroy()
    {
        // During application quit the singletons may already be destroyed, so each one is checked
        // for null before use.
        if(Singleton<AudioManager>.Instance != null)
            Singleton<AudioManager>.Instance.StopMusic();

        UnsubscribeToEvents();
    }
    #endregion

    #region Servant Methods
    /// <summary>
    /// Retrieves any leveled up character and starts prompting the player who won it.
    /// </summary>
    private void ManageLevelUps()
    {
        // PromoteCharacters is taken into a list, so the promotions are applied now, even if the
        // popups are shown later.
        IList<int> leveledUpCharacters = Singleton<GameManager>.Instance.PersistentData.PromoteCharacters().ToList();

        // With no promotions, no coroutine starts and nothing is saved from here.
        if(leveledUpCharacters.Count > 0)
        {
            StartCoroutine(StartShowingLeveledUpCharacters(leveledUpCharacters));
        }
    }

    /// <summary>
    /// Attaches to necessary events.
    /// </summary>
    private void SubscribeToEvents()
    {
        PriledexSystem.Singleton<IdentityManager>.Instance.OnGameSaveSuccess            += OnGameSaveSuccess;
        PriledexSystem.Singleton<IdentityManager>.Instance.OnGameSaveFail               += OnGameSaveFail;
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady    += OnFightPreparationReadied;
        Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail     += OnFightPreparationFailed;
        Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess   += OnSurvivalFightRequestSucceded;
        Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail      += OnSurvivalFightRequestFailed;
        Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestSuccess   += OnStoryFightRequestSucceded;
        Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestFail      += OnStoryFightRequestFailed;

        Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive             += AdsManager_OnRewardFromVideoReceived;
    }

    /// <summary>
    /// Handles what happens when the game is saved successfully.
    /// </summary>
    private void OnGameSaveSuccess()
    {
        Debug.Log("PriledexIdentity: Game saved successfully!");
    }

    /// <summary>
    /// Handles what happens when the game fails to be saved.
    /// </summary>
    private void OnGameSaveFail(string errorMessage)
    {
        Debug.LogFormat("PriledexIdentity: Game was not saved. {0}", errorMessage);
    }

    /// <summary>
    /// Called before this instance is destroyed. De-attaches from previously attached events.
    /// </summary>
    private void UnsubscribeToEvents()
    {
        // Each singleton is checked for null because OnDestroy can run after the singletons have
        // been torn down.
        if(PriledexSystem.Singleton<IdentityManager>.Instance != null)
        {
            PriledexSystem.Singleton<IdentityManager>.Instance.OnGameSaveSuccess            -= OnGameSaveSuccess;
            PriledexSystem.Singleton<IdentityManager>.Instance.OnGameSaveFail               -= OnGameSaveFail;
        }
        if(Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationReady    -= OnFightPreparationReadied;
            Singleton<GameManager>.Instance.FightManager.OnFightPreparationFail     -= OnFightPreparationFailed;
            Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestSuccess   -= OnSurvivalFightRequestSucceded;
            Singleton<GameManager>.Instance.SurvivalModeManager.OnFightRequestFail      -= OnSurvivalFightRequestFailed;
            Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestSuccess   -= OnStoryFightRequestSucceded;
            Singleton<GameManager>.Instance.StoryModeManager.OnFightRequestFail      -= OnStoryFightRequestFailed;

            Singleton<GameManager>.Instance.AdsManager.OnRewardFromVideoReceive             -= AdsManager_OnRewardFromVideoReceived;
        }
    }

    /// <summary>
    /// Handles going to the main menu screen.
    /// </summary>
    private void SplashScreen_OnPointerUp()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// Handles the callback for switching to the story mode chapter select screen.
    /// </summary>
    private void MainScreen_StoryModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for switching to the versus mode menu screen.
    /// </summary>
    private void MainScreen_VersusModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for switching to the training mode menu screen.
    /// </summary>
    private void MainScreen_TrainingModeButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for switching to the collection screen.
    /// </summary>
    private void MainScreen_CollectionButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<CollectionScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Survival mode goes to team selection rather than character selection, because
    /// SurvivalModeManager is initialized with a whole team.
    /// </summary>
    private void VersusMenuScreen_OnSurvivalButtonPressed()
    {
        // Prepare the game manager
        Singleton<GameManager>.Instance.gameMode = PlayMode.Survival;

        // Go to the team selection screen
        Singleton<ScreenManager>.Instance.SwitchToScreen<TeamPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for switching to the versus select screen.
    /// </summary>
    private void VersusMenuScreen_OnArcadeButtonPressed()
    {
        // Prepare the game manager
        Singleton<GameManager>.Instance.gameMode = PlayMode.Versus;

        // Go to the character selection screen
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for starting a multiplayer game as host.
    /// </summary>
    private void VersusMenuScreen_OnMultiplayerHostRequested()
    {
        // Prepare the game manager
        Singleton<GameManager>.Instance.gameMode = PlayMode.Online;
        // Sets the role before the scene load. The OnlineMenu scene reads isNetworkHost to decide
        // between hosting and joining.
        Singleton<GameManager>.Instance.isNetworkHost = true;

        // Load the other main menu scene
        SceneManager.LoadScene("OnlineMenu");
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for starting a multiplayer game as client.
    /// </summary>
    private void VersusMenuScreen_OnMultiplayerClientRequested()
    {
        // Prepare the game manager
        Singleton<GameManager>.Instance.gameMode = PlayMode.Online;
        Singleton<GameManager>.Instance.isNetworkHost = false;

        // Load the other main menu scene
        SceneManager.LoadScene("OnlineMenu");
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for switching to the main menu screen.
    /// </summary>
    private void VersusMenuScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for unlocking a character for PU availability.
    /// </summary>
    private void CollectionScreen_OnUnlockButtonPressed(int characterIdentifier)
    {
        CharacterUnlockPopup popup = Singleton<PopupManager>.Instance.ShowPopup<CharacterUnlockPopup>();
        popup.CharacterIdentifier = characterIdentifier;
        // When the unlock popup closes, the collection buttons are rebuilt and the unlocked
        // character is reselected, so the new locked state is shown.
        popup.OnPopupClose += delegate
        {
            Singleton<ScreenManager>.Instance.GetScreenOfType<CollectionScreen>().CreateCharacterButtons();
            Singleton<ScreenManager>.Instance.GetScreenOfType<CollectionScreen>().OnCharacterButtonPressed(Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterIdentifier));
        };
        
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for switching to the main menu screen.
    /// </summary>
    private void CollectionScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for going to the character selection screen after pressing practice.
    /// </summary>
    private void GymScreen_OnPracticeButtonPressed()
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Practice;
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for going to the training screen.
    /// </summary>
    private void GymScreen_OnTrainButtonPressed()
    {
        // A trainingCharacterIdentifier of 0 or more means a character is already training, and
        // only one can train at a time. A value of -1 means the slot is free.
        if(Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<TrainingOccupiedPopup>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterTrainScreen>();
            Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
        }
    }

    /// <summary>
    /// Handles the callback for skipping a training.
    /// </summary>
    private void GymScreen_OnTrainSkipButtonPressed()
    {
        if(Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<TrainingSkipPopup>();
        }
    }

    /// <summary>
    /// Handles the callback for returning to the main menu screen.
    /// </summary>
    private void GymScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for returning to the gym screen.
    /// </summary>
    private void CharacterTrainScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for starting a training and going back to the gym screen.
    /// </summary>
    private void CharacterTrainScreen_OnTrainButtonPressed(int characterIdentifier)
    {
        // The start time comes from the time manager rather than the device clock. The screen only
        // switches and the data only saves once the callback returns, so a slow or failing time
        // request leaves the player on the train screen.
        Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback(delegate(TimeManagerResult time)
        {
            Singleton<GameManager>.Instance.PersistentData.StartTraining(characterIdentifier, time.AsDateTime);
            Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        });
    }

    /// <summary>
    /// Handles the callback for returning to the main menu screen from the chapter selection.
    /// </summary>
    private void OnStoryChapterSelectionScreen_BackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for going either to the team pick or chapter progress screen.
    /// </summary>
    private void OnStoryChapterSelectionScreen_ContinueConfirmed(StoryChapter storyChapter)
    {
        Singleton<GameManager>.Instance.gameMode = PlayMode.Story;

        Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryChapter(storyChapter);

        // Re-selecting the chapter already in progress resumes it with the saved team. Choosing
        // any other chapter discards the saved node progress and asks for a new team.
        if(Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier == storyChapter.Identifier)
        {
            PersistentData pData = Singleton<GameManager>.Instance.PersistentData;
            Singleton<GameManager>.Instance.StoryModeManager.InitializeTeamFromSaveData(pData.currentChapterTeam);

            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterProgressScreen>();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().UpdateFromStoryModeManager();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
        }
        else
        {
            // The chapter id is stored now, so backing out of team pick must reset it to -1 (see
            // OnTeamScreenBackButtonPressed).
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = storyChapter.Identifier;
            Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes = new int[0];

            Singleton<ScreenManager>.Instance.SwitchToScreen<TeamPickScreen>();
        }
    }

    /// <summary>
    /// Handles the callback for returning to the main menu screen from the chapter progress.
    /// </summary>
    private void OnStoryChapterProgressScreen_ReturnButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for initiating a fight from the story chapter screen.
    /// </summary>
    private void OnStoryChapterProgressScreen_BattleButtonPressed()
    {
        Singleton<GameManager>.Instance.StoryModeManager.RequestFight();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// Handles the callback for advancing to the next chapter on story mode or ending the whole story.
    /// </summary>
    private void OnStoryChapterProgressCurrent_StoryChapterEnded()
    {
        PersistentData pData = Singleton<GameManager>.Instance.PersistentData;

        // Check if the player has completed all six chapters.
        // We consider '6' a magic number that perpetuates as long as the game is not adapted for more chapters.
        if(pData.CompletedChapterCount() >= 6)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryVictoryScreen>();
        }
        else
        {
            if(Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.IsAbleToFight)
            {
                // Prepare the next chapter
                int currentId = pData.currentChapterIdentifier;
                pData.currentChapterIdentifier = -1;
                pData.currentChapterTraversedNodes = new int[0];

                YesNoPopup popup = Singleton<PopupManager>.Instance.ShowPopup<YesNoPopup>();
                popup.TitleText = Localization.GetString("Popup.GoToNextChapter.Title");
                popup.CaptionText = Localization.GetString("Popup.GoToNextChapter.Caption");
                popup.NegativeButtonText = Localization.GetString("UI.Button.No");
                popup.PositiveButtonText = Localization.GetString("UI.Button.Yes");
                // nextChapterId is set here but is not read in this class. OnNextChapterRequested
                // uses previousChapterIdentifier + 1 instead.
                nextChapterId = currentId + 1;
                popup.OnResponse += OnNextChapterRequested;
            }
            else
            {
                // End the story mode because everyone in the team was knocked out.
                Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
                // When the whole team is knocked out, the chapter progress is discarded and saved,
                // so the run cannot be resumed.
                Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
                Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes = new int[0];
                PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            }
        }
    }

    private void OnNextChapterRequested(bool positiveResponse)
    {
        if(positiveResponse)
        {
            // Initialize the next chapter
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = Singleton<GameManager>.Instance.PersistentData.previousChapterIdentifier + 1;
            // Every team member is restored to full health, where a ratio of 1 means full health,
            // before the next chapter starts.
            for(int i = 0; i < Singleton<GameManager>.Instance.PersistentData.currentChapterTeam.memberHealthRatios.Length; ++i)
                Singleton<GameManager>.Instance.PersistentData.currentChapterTeam.memberHealthRatios[i] = 1f;

            Singleton<GameManager>.Instance.StoryModeManager.InitializeStoryChapter(Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier);
            Singleton<GameManager>.Instance.StoryModeManager.InitializeTeamFromSaveData(Singleton<GameManager>.Instance.PersistentData.currentChapterTeam);
            Singleton<GameManager>.Instance.mainMenuInitialScreen = GameScreen.StoryProgress;
            // Reloads this same scene and opens it on StoryProgress through mainMenuInitialScreen,
            // which Awake reads.
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();
        }
    }

    /// <summary>
    /// Handles what happens when the continue button in the story end screen is pressed.
    /// </summary>
    private void StoryVictoryScreen_OnContinuePress()
    {
        // Prepare the new prestige
        Singleton<GameManager>.Instance.PersistentData.prestige++;

        // Prepare any new or existing saved chapter
        Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
        Singleton<GameManager>.Instance.PersistentData.currentChapterTraversedNodes = new int[0];
        Singleton<GameManager>.Instance.PersistentData.chapterProgresses = new PersistentStoryChapterProgress[0];

        // Clear story rewards
        Singleton<GameManager>.Instance.PersistentData.collectedStoryRewards = new int[0];

        // Save everything
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);

        // Return to the main menu
        Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
    }

    /// <summary>
    /// Handles the callback for returning to the main screen from the character pick screen.
    /// </summary>
    private void CharacterPickScreen_OnBackButtonPressed()
    {
        // Where back leads depends on gameMode. Any mode not named here, including Story, falls
        // back to the main screen.
        if(Singleton<GameManager>.Instance.gameMode == PlayMode.Survival || Singleton<GameManager>.Instance.gameMode == PlayMode.Versus || Singleton<GameManager>.Instance.gameMode == PlayMode.Online)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        }
        else if(Singleton<GameManager>.Instance.gameMode == PlayMode.Practice)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<GymScreen>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for going to the stage pick screen or initiating a practice battle.
    /// </summary>
    private void CharacterPickScreen_OnContinueButtonPressed(int characterId)
    {
        // If there is a game mode to practice, immediately choose a rondom foe and stage.
        // Don't even, go to the stage pick screen.
        if(Singleton<GameManager>.Instance.gameMode == PlayMode.Practice)
        {
            // Input is disabled until the fight scene loads. OnFightPreparationFailed turns it
            // back on.
            Singleton<ScreenManager>.Instance.Interactable = false;
            // The foe is any character index from 0 up to, but not including, CharacterCount, so
            // it can be the player's own character.
            int foeId = UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.CharacterManager.CharacterCount);

            int infinityId = 0;
            // The loop runs through every stage, so the last stage whose name contains "infinity"
            // wins. If none matches, stage 0 is used.
            foreach(int id in Singleton<GameManager>.Instance.StageManager.StageIdentifiers)
            {
                GameStage gameStage = Singleton<GameManager>.Instance.StageManager.GetGameStage(id);
                if(gameStage.Name.ContainsIgnoreCase("infinity"))
                {
                    // We assume this is the stage that we need. Avoid the temptation to break.
                    infinityId = id;
                }
            }

            Singleton<GameManager>.Instance.FightManager.SetFoeRegularLevel();
            Singleton<GameManager>.Instance.FightManager.RequestFight(characterId, foeId, infinityId);
        }
        else
        {
            // We don't need an additional id besides the one in the pool. Once the game is fought
            // it will be destroyed as well as this scene.
            selectedCharacterForPlayer1 = characterId;

            Singleton<ScreenManager>.Instance.SwitchToScreen<StagePickScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// Handles the callback for going back from the team pick screen.
    /// </summary>
    private void OnTeamScreenBackButtonPressed()
    {
        if(Singleton<GameManager>.Instance.gameMode == PlayMode.Survival)
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<VersusMenuScreen>();
        }
        else if(Singleton<GameManager>.Instance.gameMode == PlayMode.Story)
        {
            Singleton<GameManager>.Instance.PersistentData.currentChapterIdentifier = -1;
            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterSelectionScreen>();
        }
        else
        {
            Singleton<ScreenManager>.Instance.SwitchToScreen<MainScreen>();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for going to the fight preparation operation.
    /// </summary>
    private void OnTeamScreenContinueButtonPressed(IEnumerable<int> characterTeam)
    {
        // Story mode does not fight here. It saves the team into persistent data and shows the
        // chapter map. Survival requests its first fight at once. Other modes only play the sound.
        if(Singleton<GameManager>.Instance.gameMode == PlayMode.Story)
        {
            PersistentData pData = Singleton<GameManager>.Instance.PersistentData;
            Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.InitializeMembers(characterTeam);
            pData.currentChapterTeam = Singleton<GameManager>.Instance.StoryModeManager.PlayerTeam.ConvertToPersistentData();

            Singleton<ScreenManager>.Instance.SwitchToScreen<StoryChapterProgressScreen>();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().UpdateFromStoryModeManager();
            Singleton<ScreenManager>.Instance.GetScreenOfType<StoryChapterProgressScreen>().ResetSelectionStatus();
        }

        if(Singleton<GameManager>.Instance.gameMode == PlayMode.Survival)
        {
            Singleton<GameManager>.Instance.SurvivalModeManager.Initialize(characterTeam);
            Singleton<GameManager>.Instance.SurvivalModeManager.RequestFight();
        }

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// Handles the callback for going back to the character pick screen.
    /// </summary>
    private void StagePickScreen_OnBackButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<CharacterPickScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles said callback for going to the fight preparation operation.
    /// </summary>
    private void StagePickScreen_OnContinueButtonPressed(int stageIdentifier)
    {
        // Disable the screen manager (will be closed afterwards)
        Singleton<ScreenManager>.Instance.Interactable = false;

        int myId            = selectedCharacterForPlayer1;
        int foeId           = UnityEngine.Random.Range(0, Singleton<GameManager>.Instance.CharacterManager.CharacterCount);
        // The foe is levelled from the player's chosen character.
        int foeTargetLevel  = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(myId).Level;

        // Picks one entry from the array, so the foe is either at the same level or one higher,
        // with three chances in five of the same level. For example, a level 4 player meets a foe
        // of level 4 or 5.
        Singleton<GameManager>.Instance.FightManager.SetFoeCustomLevel(foeTargetLevel + new int[]{0, 0, 0, 1, 1}.NextInRange());
        Singleton<GameManager>.Instance.FightManager.RequestFight(myId, foeId, stageIdentifier);
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiContinue);
    }

    /// <summary>
    /// Handles the callback for backing to the previous screen.
    /// </summary>
    private void ShopScreen_OnBackButtonPressed()
    {
        // The shop can be opened from any screen through the upper bar, so back returns to
        // whichever screen was shown before it.
        Singleton<ScreenManager>.Instance.SwitchToPreviousScreen();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBack);
    }

    /// <summary>
    /// Handles the callback for starting a rewarded video with a reward for energy.
    /// </summary>
    private void ShopScreen_OnVideoForEnergyRequested()
    {
        // The reward string passed here must match one of the identifiers checked in
        // AdsManager_OnRewardFromVideoReceived, or the video grants nothing.
        Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("energy");
    }

    /// <summary>
    /// Handles the callback for starting a rewarded video with a reward for gems.
    /// </summary>
    private void ShopScreen_OnVideoForGemsRequested()
    {
        Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("gems");
    }

    /// <summary>
    /// Handles the callback for starting a rewarded video with a reward for pluto.
    /// </summary>
    private void ShopScreen_OnVideoForPuRequested()
    {
        Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("mm_puCapsule");
    }

    /// <summary>
    /// Handles the callback for starting a rewarded video with a reward for health.
    /// </summary>
    private void ShopScreen_OnVideoForHealthRequested()
    {
        Singleton<GameManager>.Instance.AdsManager.ShowRewardedVideo_UnityTapjoy("mm_healthcapsule");
    }

    /// <summary>
    /// Handles the callback for showing the player's settings.
    /// </summary>
    private void OnSettingsButtonPressed()
    {
        Popup popup = Singleton<PopupManager>.Instance.ShowPopup<SettingsPopup>();
        popup.OnPopupAccept += delegate
        {
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
        };

        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    /// <summary>
    /// Handles the callback for showing the player the shop.
    /// </summary>
    private void OnShopButtonPressed()
    {
        Singleton<ScreenManager>.Instance.SwitchToScreen<ShopScreen>();
        Singleton<AudioManager>.Instance.PlaySoundEffect(uiBeep);
    }

    private void OnFightPreparationReadied()
    {
        // This is just a single scene which is like a preloader but for the fight scene.
        // This will subscribe to events and do some late initialization then will start the
        // fight. We need it separate from the main menu since we need to reconstruct the UFE
        // singleton each time.
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnFightPreparationFailed(string message)
    {
        // Only input is re-enabled. The failure message is not shown.
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    private void OnSurvivalFightRequestSucceded()
    {
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnSurvivalFightRequestFailed(string message)
    {
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    private void OnStoryFightRequestSucceded()
    {
        SceneManager.LoadScene("UFEPreloader");
    }

    private void OnStoryFightRequestFailed(string message)
    {
        Singleton<ScreenManager>.Instance.Interactable = true;
    }

    /// <summary>
    /// Handles the callback for what to do when an ad is shown off.
    /// </summary>
    private void AdsManager_OnRewardFromVideoReceived(string rewardIdentifier)
    {
        // Identifiers are compared without case. Each reward is saved at once and the upper bar is
        // refreshed. An unknown identifier is ignored. Energy is recharged by 2, and gems rise by
        // 100.
        if(rewardIdentifier.EqualsIgnoreCase("energy"))
        {
            Singleton<GameManager>.Instance.PersistentData.RechargeEnergy(2);
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if(rewardIdentifier.EqualsIgnoreCase("gems"))
        {
            Singleton<GameManager>.Instance.PersistentData.gems += 100;
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if(rewardIdentifier.EqualsIgnoreCase("mm_puCapsule"))
        {
            Singleton<GameManager>.Instance.PersistentData.plutoniumCapsules++;
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
        else if(rewardIdentifier.EqualsIgnoreCase("mm_healthcapsule"))
        {
            Singleton<GameManager>.Instance.PersistentData.lifeCapsules++;
            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
            Singleton<ScreenManager>.Instance.GetDecorationOfType<UpperBarDecoration>().UpdateUI();
        }
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Shows characters that have leveled up on a popup.
    /// </summary>
    private IEnumerator StartShowingLeveledUpCharacters(IList<int> leveledUpCharacters)
    {
        foreach(int leveledUpCharacterIdentifier in leveledUpCharacters)
        {
            LevelUpPopup popup = Singleton<PopupManager>.Instance.ShowPopup<LevelUpPopup>();
            popup.CharacterPortrait = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(leveledUpCharacterIdentifier).Portrait;
            string characterName = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(leveledUpCharacterIdentifier).Name;
            int level = Singleton<GameManager>.Instance.PersistentData.GetCharacterData(leveledUpCharacterIdentifier).level;
            popup.LevelText = Localization.GetStringFormatted(Localization.CurrentLanguage, "Popup.LevelUp.Title", characterName, level);
            popup.LevelDisplay = level;

            // Reaching level 5 unlocks the achievement once. Index 1 of achievements records that
            // it has already been granted.
            if(level == 5 && !Singleton<GameManager>.Instance.PersistentData.achievements[1])
            {
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.UnlockAchievement("achievement_train_hard");
                Singleton<GameManager>.Instance.PersistentData.achievements[1] = true;
            }

            // Waits until the popup is destroyed, so the level-up popups are shown one at a time.
            while(popup != null)
            {
                yield return null;
            }
        }

        // We need to save at least once since we already had our reward and levels up.
        PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
    }

    /// <summary>
    /// Regularly checks if a character has finished their training. Should never finish.
    /// </summary>
    private IEnumerator StartCheckingTrainedCharacter()
    {
        // Using realtime because timescale can be 0 on certain occasions
        // such as when in paused menu while in story mode.
        while(true)
        {
            // Repeats every 4 real seconds for as long as the scene lives. Real time is used
            // because the time scale may be 0.
            if(Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
            {
                Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback(delegate(TimeManagerResult currentTime)
                {
                    TimeSpan timeRemaining = Singleton<GameManager>.Instance.PersistentData.RemainingTrainingTime(currentTime.AsDateTime);
                    // Training ends only when the remaining time is negative. The slot is freed
                    // before experience is added, so a later check cannot reward the same training
                    // twice.
                    if(timeRemaining < TimeSpan.Zero)
                    {
                        int trainedCharacter = Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier;
                        Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier = -1;
                        // Finishing a training always grants 1000 experience points. Any promotion
                        // it causes is handled by ManageLevelUps when the popup closes.
                        Singleton<GameManager>.Instance.PersistentData.AddExperiencePoints(trainedCharacter, 1000);
                        // Calls OnShow again so the gym screen shows the freed training slot.
                        Singleton<ScreenManager>.Instance.GetScreenOfType<GymScreen>().OnShow();

                        MessageBoxPopup popup = Singleton<PopupManager>.Instance.ShowPopup<MessageBoxPopup>();
                        popup.TitleText = Localization.GetString("Popup.TrainingComplete.Title");
                        popup.CaptionText = Localization.GetStringFormatted(Localization.CurrentLanguage, "Popup.TrainingComplete.Caption", Singleton<GameManager>.Instance.CharacterManager.GetCharacter(trainedCharacter).Name);
                        popup.ButtonText = Localization.GetString("UI.Button.Continue");

                        popup.OnPopupClose += delegate
                        {
                            ManageLevelUps();
                            PriledexSystem.Singleton<IdentityManager>.Instance.Save(Singleton<GameManager>.Instance.PersistentData);
                        };
                    }
                });
            }

            yield return new WaitForSecondsRealtime(4f);
        }
    }
    #endregion
}
