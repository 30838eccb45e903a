/*
 * Prepares a fight between two characters on a stage, then raises OnFightPreparationReady or
 * OnFightPreparationFail. RequestFight checks the player's energy, resets the loading state and
 * starts the StartPreparingFight coroutine. That coroutine requests any character definitions not
 * yet downloaded and waits until both characters count as loaded. It then asks the StageManager
 * for the stage and waits for it before setting the player and foe. Download and stage events from
 * the CharacterManager and StageManager advance the counters, and any failure stops the coroutine
 * so the ready event is not raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions.System;
using UnityEngine;

public class FightManager : MonoBehaviour
{
    public event Action OnFightPreparationReady = () => { };
    public event Action<string> OnFightPreparationFail = (a) => { };

    public StageDefinition stageDefinition;
    public GlobalInfo globalInfo;

    private GameCharacter playerGameCharacter;
    private bool isPlayerLevelOverriden;
    private int playerLevelOverrideValue;

    private GameCharacter foeGameCharacter;
    private bool isFoeLevelOverriden;
    private int foeLevelOverrideValue;
    private int loadedCharacters;
    /// <summary>
    /// Ids of characters whose download this preparation still waits for; the same id may appear
    /// twice when both fighters are the same undownloaded character.
    /// </summary>
    private List<int> awaitedCharacters = new List<int>();
    private bool loadedStage;

    public GameCharacter PlayerGameCharacter {
        get {
            return playerGameCharacter;
        }
    }

    public int PlayerEffectiveLevel {
        get {
            // Without an override this reads the character's Level, so PlayerGameCharacter must
            // have been set by a finished preparation.
            return isPlayerLevelOverriden ? playerLevelOverrideValue : playerGameCharacter.Level;
        }
    }

    public GameCharacter FoeGameCharacter {
        get {
            return foeGameCharacter;
        }
    }

    public int FoeEffectiveLevel {
        get {
            return isFoeLevelOverriden ? foeLevelOverrideValue : foeGameCharacter.Level;
        }
    }

    private void Awake()
    {
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnCharacterDownloadSucceded;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadFail += OnCharacterDownloadFailed;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadSuccess += OnStageLoadSucceded;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadFail += OnStageLoadFailed;
    }

    private void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null) {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnCharacterDownloadSucceded;
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadFail -= OnCharacterDownloadFailed;
            Singleton<GameManager>.Instance.StageManager.OnStageLoadSuccess -= OnStageLoadSucceded;
            Singleton<GameManager>.Instance.StageManager.OnStageLoadFail -= OnStageLoadFailed;
        }
    }

    public void RequestFight(int characterId0, int characterId1, int stageId)
    {
        // With zero or negative energy no loading starts; the popup's accept handler opens the
        // shop, and callers get a failure right away.
        if(Singleton<GameManager>.Instance.PersistentData.currentEnergy <= 0)
        {
            Popup popup = Singleton<PopupManager>.Instance.ShowPopup<InsufficientEnergyPopup>();

            popup.OnPopupAccept += () => 
            { 
                Singleton<ScreenManager>.Instance.SwitchToScreen<ShopScreen>(); 
            };

            OnFightPreparationFail("Insufficient energy");
        }
        else
        {
            // Ends any earlier preparation before the shared counters are reset, so an old
            // coroutine cannot read the new state.
            StopAllCoroutines();

            loadedCharacters = 0;
            awaitedCharacters.Clear();
            loadedStage = false;

            StartCoroutine(StartPreparingFight(characterId0, characterId1, stageId));
        }
    }

    public void SetFoeCustomLevel(int level)
    {
        isFoeLevelOverriden = true;
        // The override is passed through ClampTo(0, 5) and stays in force until SetFoeRegularLevel
        // is called.
        foeLevelOverrideValue = level.ClampTo(0, 5);
    }

    public void SetFoeRegularLevel()
    {
        isFoeLevelOverriden = false;
    }

    public void SetPlayerCustomLevel(int level)
    {
        isPlayerLevelOverriden = true;
        playerLevelOverrideValue = level.ClampTo(0, 5);
    }

    public void SetPlayerRegularLevel()
    {
        isPlayerLevelOverriden = false;
    }

    private void OnStageLoadFailed(string message)
    {
        StopAllCoroutines();
        OnFightPreparationFail(string.Format("The stage was not loaded. {0}", message));
    }

    private void OnStageLoadSucceded(StageDefinition obj)
    {
        // Sets the flag whether or not a preparation is waiting on it; RequestFight clears it
        // again.
        stageDefinition = obj;
        loadedStage = true;
    }

    private void OnCharacterDownloadFailed(string message)
    {
        // Only a preparation still waiting for a character fails; the message does not say which
        // character failed.
        if (awaitedCharacters.Count > 0) {
            awaitedCharacters.Clear();
            StopAllCoroutines();
            OnFightPreparationFail(string.Format("One of the characters was not loaded. {0}", message));
        }
    }

    private void OnCharacterDownloadSucceded(int characterId)
    {
        // Counts only the characters this preparation waits for, each request once, so another
        // download cannot end the wait early.
        if (awaitedCharacters.Remove(characterId)) {
            loadedCharacters++;
        }
    }

    public IEnumerator StartPreparingFight(int characterId1, int characterId2, int stageId)
    {
        // StartPreparingFight relies on RequestFight having set loadedCharacters to 0. Each
        // already-downloaded character counts at once; for the same undownloaded id twice, two
        // requests are made and two success events bring the count to 2.
        if(Singleton<GameManager>.Instance.CharacterManager.IsCharacterDownloaded(characterId1))
        {
            loadedCharacters += 1;
        }
        else
        {
            awaitedCharacters.Add(characterId1);
            Singleton<GameManager>.Instance.CharacterManager.RetrieveFullCharacter(characterId1);
        }

        if (Singleton<GameManager>.Instance.CharacterManager.IsCharacterDownloaded(characterId2))
        {
            loadedCharacters += 1;
        }
        else
        {
            awaitedCharacters.Add(characterId2);
            Singleton<GameManager>.Instance.CharacterManager.RetrieveFullCharacter(characterId2);
        }

        // Waits until both fighters are counted, from downloads finished earlier or from success
        // events.
        while (loadedCharacters < 2)
        {
            yield return null;
        }

        // The stage is requested only after both characters are ready, so a character failure
        // never starts a stage load.
        Singleton<GameManager>.Instance.StageManager.LoadStageDefinition(stageId);

        while(!loadedStage)
        {
            yield return null;
        }

        GameCharacter characterOne = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId1);
        GameCharacter characterTwo = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId2);

        // The first id becomes the player and the second the foe; the Effective level properties
        // read these characters.
        playerGameCharacter = characterOne;
        foeGameCharacter = characterTwo;

        OnFightPreparationReady();
    }
}
