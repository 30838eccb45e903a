/*
 * Holds the serialized set of playable characters and loads each one's full CharacterDefinition on
 * demand through the DynamicAssetManager. RetrieveFullCharacter starts an asynchronous load and
 * records which character the returned request id belongs to. The asset manager's success and
 * error events are then matched against those records. A success stores the definition on the
 * character and raises a success event with the character id. A failure raises a failure event
 * carrying only a message.
 */
using System;
using System.Collections.Generic;
using Extensions.System.Colections;
using Extensions.Tuple;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does not throw.
    /// </summary>
    public event Action<string> OnCharacterDefinitionDownloadFail = (a) => { };
    public event Action<int> OnCharacterDefinitionDownloadSuccess = (a) => { };

    [SerializeField]
    private CharacterSet characterSet;

    //Stores in Item1 the characterId and in Item2 the requestId
    private List<Extensions.Tuple.Tuple<int, int>> pendingRequests = new List<Extensions.Tuple.Tuple<int, int>>();
    #region Properties
    public int CharacterCount {
        get {
            return characterSet.Count;
        }
    }

    public GameCharacterAnimations DefaultAnimations {
        get {
            return characterSet.DefaultAnimations;
        }
    }

    public GameCharacterRegularMoveSet DefaultRegularMoveSet {
        get {
            return characterSet.DefaultRegularMoveSet;
        }
    }
    #endregion

    #region Unity stuff
    private void Awake()
    {
        // The asset manager raises these events for every request it serves; the handlers act only
        // on ids listed in pendingRequests.
        Singleton<GameManager>.Instance.DynamicAssetManager.OnAssetLoadError += OnDynamicAssetLoadError;
        Singleton<GameManager>.Instance.DynamicAssetManager.OnAssetLoadSuccess += OnDynamicAssetLoadSuccess;
    }

    private void OnDestroy()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        // When no GameManager instance is returned, unsubscribing is skipped.
        if (gameManager != null) {
            gameManager.DynamicAssetManager.OnAssetLoadError -= OnDynamicAssetLoadError;
            gameManager.DynamicAssetManager.OnAssetLoadSuccess -= OnDynamicAssetLoadSuccess;
        }
    }
    #endregion

    #region Public methods
    public IList<GameCharacter> GetAllCharacters()
    {
        return characterSet.Characters;
    }

    public IList<int> GetAllIdentifiers()
    {
        return characterSet.Characters.ConvertItems(c => c.Identifier);
    }

    public GameCharacter GetCharacter(int id)
    {
        // Find returns null when no character has this id, which is turned into a
        // NonExistingCharacterException instead of a null result.
        GameCharacter retrievedCharacter = characterSet.Characters.Find(character => character.Identifier == id);

        if (retrievedCharacter != null) {
            return retrievedCharacter;
        } else {
            throw new NonExistingCharacterException(id);
        }
    }

    public void RetrieveFullCharacter(int characterId)
    {
        GameCharacter characterToDownload = GetCharacter(characterId);
        // The Android resource path is used for every download, whatever the platform.
        ResourcePath resourcePath = characterToDownload.DefinitionPath.androidResourcePath;
        DynamicAssetManager dynamicAssetManager = Singleton<GameManager>.Instance.DynamicAssetManager;

        int requestId = dynamicAssetManager.LoadAssetAsync<CharacterDefinition>(resourcePath);
        // Remembers which character this request serves, because the load events report only the
        // request id.
        pendingRequests.Add(Extensions.Tuple.Tuple.Create(characterId, requestId));
    }

    public bool IsCharacterAvailable(int id)
    {
        return characterSet.Characters.Exists(gameCharacter => gameCharacter.Identifier == id);
    }

    public bool IsCharacterDownloaded(int id)
    {
        // A character counts as downloaded only when it is in the set and its definition has been
        // assigned, so an unknown id gives false rather than an exception.
        return characterSet.Characters.Exists(gameCharacter => gameCharacter.Identifier == id && gameCharacter.CharacterDefinition != null);
    }
    #endregion

    #region Private methods
    private void ProcessCharacterDefinition(int characterId, CharacterDefinition asset)
    {
        GameCharacter characterInSet = characterSet.Characters.Find(gameCharacter => gameCharacter.Identifier == characterId);
        characterInSet.CharacterDefinition = asset;
    }
    #endregion

    #region Event handlers
    private void OnDynamicAssetLoadSuccess(int requestId, UnityEngine.Object asset)
    {
        // Requests started by other callers of the asset manager are not listed here and are
        // ignored.
        if (pendingRequests.Exists(t => t.Item2 == requestId)) {
            int characterId = pendingRequests.Find(t => t.Item2 == requestId).Item1;
            // Removes the record before processing, so a request id is answered once.
            pendingRequests.RemoveAll(t => t.Item2 == requestId);

            // The cast matches the CharacterDefinition type that RetrieveFullCharacter asked the
            // asset manager to load.
            ProcessCharacterDefinition(characterId, (CharacterDefinition) asset);
            OnCharacterDefinitionDownloadSuccess(characterId);
        }
    }

    private void OnDynamicAssetLoadError(int requestId, string message)
    {
        if (pendingRequests.Exists(t => t.Item2 == requestId)) {
            pendingRequests.RemoveAll(t => t.Item2 == requestId);

            // The failure message does not name the character, because the event carries only a
            // string.
            OnCharacterDefinitionDownloadFail(string.Format("Unable to download character definition. {0}", message));
        }
    }
    #endregion
}
