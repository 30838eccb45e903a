using System;
using System.Collections;
using System.Collections.Generic;
using Extensions.UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Quick and dirty character and stage selection UI.
/// </summary>
public class TestingSelectionScreen : MonoBehaviour
{
  // Screens.
  [Header("Screen references")]
  public CanvasGroup characterSelectionScreen;
  public CanvasGroup stageSelectionScreen;
  public CanvasGroup onlineScreen;

  // Characters.
  [Header("Character options")]
  public Transform selectionButtonHolder;
  public CharacterButton selectionButtonPrefab;

  public GameObject playerOneLabel;
  public CharacterPortrait playerOne;

  public GameObject playerTwoLabel;
  public CharacterPortrait playerTwo;

  // Stages.
  [Header("Stage options")]
  public Button[] stageButtons;

  [Header("Online options")]
  public Toggle onlineActive;

  /// <summary>
  /// Set to true after the first pick outside online mode and never reset here. From then on every
  /// pick replaces player two.
  /// </summary>
  private bool selectingPlayerTwo = false;
  /// <summary>
  /// Counts successful character downloads over this screen's lifetime and is never reset. The
  /// online loading routine waits on this count.
  /// </summary>
  private int loadedCharacters;

 #region Unity methods.

  /// <summary>
  /// Dereferences GameManager.Instance without checking it, so the manager must already exist when
  /// this screen wakes.
  /// </summary>
  private void Awake()
  {
    this.playerOne.CrossedOut = false;
    this.playerOne.HealthBarActive = false;

    this.playerTwo.CrossedOut = false;
    this.playerTwo.HealthBarActive = false;

    // Creates one button per character. LinkedCharacter lets the pointer-up event report which
    // character was picked.
    foreach (GameCharacter gameCharacter in GameManager.Instance.CharacterManager.GetAllCharacters())
    {
      CharacterButton characterButton = Instantiate(this.selectionButtonPrefab);
      // Passing false keeps the prefab's local position and scale under the holder instead of its
      // world placement.
      characterButton.transform.SetParent(this.selectionButtonHolder, false);

      // Set character sprite.
      characterButton.LinkedCharacter = gameCharacter;
      characterButton.CharacterSprite = gameCharacter.Portrait;
    }

    // Register event listeners.
    this.RegisterEvents();
  }

  private void RegisterEvents()
  {
    // If characters could successfully be loaded.
    CharacterManager characterManager = GameManager.Instance.CharacterManager;
    // Success events increment the counter that the online loading routine polls; failures stop
    // the loading.
    characterManager.OnCharacterDefinitionDownloadSuccess += this.OnFullCharacterRetrieved;
    characterManager.OnCharacterDefinitionDownloadFail += this.OnFullCharacterRetrieveFailed;

    // If stage could successfully be loaded.
    StageManager stageManager = GameManager.Instance.StageManager;
    stageManager.OnStageLoadSuccess += this.OnStageLoad;
    stageManager.OnStageLoadFail += this.OnStageLoadFail;

    // On complete pointer up.
    CharacterButton.OnPointerUp += this.OnPointerUp;
  }

  /// <summary>
  /// Raises the destroy event.
  /// </summary>
  private void OnDestroy()
  {
    // The manager can already be gone when this screen is destroyed. In that case its handlers are
    // left as they are.
    if (GameManager.Instance != null)
    {
      CharacterManager characterManager = GameManager.Instance.CharacterManager;
      characterManager.OnCharacterDefinitionDownloadSuccess -= this.OnFullCharacterRetrieved;
      characterManager.OnCharacterDefinitionDownloadFail -= this.OnFullCharacterRetrieveFailed;

      StageManager stageManager = GameManager.Instance.StageManager;
      stageManager.OnStageLoadSuccess -= this.OnStageLoad;
      stageManager.OnStageLoadFail -= this.OnStageLoadFail;
    }

    // Always removed, because the static event outlives this screen and would otherwise keep
    // calling into the destroyed object.
    CharacterButton.OnPointerUp -= this.OnPointerUp;
  }
  #endregion

 #region UI methods.

  /// <summary>
  /// Starts the match if the right conditions are fulfilled.
  /// </summary>
  private void StartMatch(int stageId)
  {
    // Online starts with only the local character, because player two is hidden in that mode.
    if (GameManager.Instance.gameMode == PlayMode.Online)
    {
      int localCharacterId = this.playerOne.LinkedCharacter.Identifier;

      GameManager.Instance.StageManager.LoadStageDefinition(stageId);
      this.StartCoroutine(this.StartLoadingOnlineMode(localCharacterId));
    }
    else
    {
      int character1 = this.playerOne.LinkedCharacter.Identifier;
      int character2 = this.playerTwo.LinkedCharacter.Identifier;

      this.StartCoroutine(this.StartLoadingNormalMode(character1, character2, stageId));
    }
  }

  /// <summary>
  /// Shows the character selection screen.
  /// </summary>
  private void ShowCharacterSelectionScreen()
  {
    this.onlineScreen.HideAndDeactivate();
    this.characterSelectionScreen.ShowAndActivate();
  }

  /// <summary>
  /// Shows the stage selection screen.
  /// </summary>
  private void ShowStageSelectionScreen()
  {
    this.characterSelectionScreen.HideAndDeactivate();
    this.stageSelectionScreen.ShowAndActivate();
  }

  /// <summary>
  /// Button action for starting a normal match.
  /// </summary>
  public void NormalButton()
  {
    GameManager.Instance.gameMode = PlayMode.Versus;
    this.ShowCharacterSelectionScreen();
  }

  /// <summary>
  /// Button action for hosting an online match.
  /// </summary>
  public void HostOnlineButton()
  {
    GameManager.Instance.gameMode = PlayMode.Online;
    GameManager.Instance.isNetworkHost = true;

    // Prepare connection.
    this.ShowCharacterSelectionScreen();
    onlineActive.isOn = true;
    // Only player one is picked online, so the second slot is hidden.
    this.HideSecondPlayerDisplay();
  }

  /// <summary>
  /// Button action for joining an online match.
  /// </summary>
  public void JoinOnlineButton()
  {
    GameManager.Instance.gameMode = PlayMode.Online;
    GameManager.Instance.isNetworkHost = false;

    // Prepare connection.
    this.ShowCharacterSelectionScreen();
    this.onlineActive.isOn = true;
    this.HideSecondPlayerDisplay();
  }

  /// <summary>
  /// Hides the second player display.
  /// </summary>
  private void HideSecondPlayerDisplay()
  {
    this.playerTwoLabel.SetActive(false);
    this.playerTwo.gameObject.SetActive(false);
  }

  /// <summary>
  /// Loads the selected stage and start the match.
  /// </summary>
  /// <param name="index">Index of the button</param>
  public void StageButtonPressed(int index)
  {
    // Disable all buttons.
    foreach (Button button in this.stageButtons)
    {
      // Every stage button is disabled before the load starts, so a second press cannot start
      // another match. Only a failed load re-enables them.
      button.interactable = false;
    }

    // Start match.
    this.StartMatch(index);
  }

  /// <summary>
  /// Raises the stage load event.
  /// </summary>
  /// <param name="obj">Obj.</param>
  private void OnStageLoad(StageDefinition obj)
  {
    // Stores the loaded stage where the fight setup reads it.
    GameManager.Instance.FightManager.stageDefinition = obj;
  }

  /// <summary>
  /// Raises the stage load fail event.
  /// </summary>
  /// <param name="message">Message.</param>
  private void OnStageLoadFail(string message)
  {
    Debug.LogErrorFormat("[TestingSelectionScreen] Stage character was not loaded. {0}", message);
    this.StopLoading();
  }

  /// <summary>
  /// Called when load full character on retrieved.
  /// </summary>
  /// <param name="characterId">Character identifier.</param>
  private void OnFullCharacterRetrieved(int characterId)
  {
    this.loadedCharacters++;
  }

  /// <summary>
  /// Called when load full character on retrieve failed.
  /// </summary>
  /// <param name="message">Message.</param>
  private void OnFullCharacterRetrieveFailed(string message)
  {
    Debug.LogErrorFormat("[TestingSelectionScreen] Full character was not loaded. {0}", message);
    this.StopLoading();
  }

  /// <summary>
  /// Stops the loading routine after a failure and enables the stage buttons again, so the match
  /// can be started anew.
  /// </summary>
  private void StopLoading()
  {
    this.StopAllCoroutines();
    foreach (Button button in this.stageButtons)
    {
      button.interactable = true;
    }
  }

  /// <summary>
  /// Raises the pointer up event.
  /// </summary>
  /// <param name="gameCharacter">Game character.</param>
  private void OnPointerUp(GameCharacter gameCharacter)
  {
    // Online takes a single pick and goes straight to stage selection.
    if (GameManager.Instance.gameMode == PlayMode.Online)
    {
      this.playerOne.CharacterSprite = gameCharacter.Portrait;
      this.playerOne.LinkedCharacter = gameCharacter;
      this.ShowStageSelectionScreen();
    }
    else
    {
      // Versus takes two picks: the first fills player one and the second fills player two, then
      // stage selection opens.
      if (!this.selectingPlayerTwo)
      {
        this.playerOne.CharacterSprite = gameCharacter.Portrait;
        this.playerOne.LinkedCharacter = gameCharacter;
        this.selectingPlayerTwo = true;
      }
      else
      {
        this.playerTwo.CharacterSprite = gameCharacter.Portrait;
        this.playerTwo.LinkedCharacter = gameCharacter;

        this.ShowStageSelectionScreen();
      }
    }
  }
  #endregion

 #region Routines.

  /// <summary>
  /// Has the fight manager load both characters and the stage, which the fight scene reads from
  /// it, then loads the scene at build index 2.
  /// </summary>
  public IEnumerator StartLoadingNormalMode(int id1, int id2, int stageId)
  {
    bool ready = false;
    GameManager.Instance.FightManager.OnFightPreparationReady += () => ready = true;
    GameManager.Instance.FightManager.RequestFight(id1, id2, stageId);

    // Wait until assets have been downloaded.
    while (!ready)
    {
      // Wait for the character assetbundle to load.
      yield return null;
    }

    // Load the UFE Training Room.
    SceneManager.LoadScene(2);
  }

  /// <summary>
  /// Same flow as versus, but with a single character and a threshold of one.
  /// </summary>
  public IEnumerator StartLoadingOnlineMode(int localCharacterId)
  {
    // Start loading character.
    GameManager.Instance.CharacterManager.RetrieveFullCharacter(localCharacterId);

    // Wait until assets have been downloaded.
    while (loadedCharacters < 1)
    {
      // Wait for the character assetbundle to load.
      yield return null;
    }

    // Load the UFE Training Room.
    SceneManager.LoadScene(2);
  }
  #endregion
}
