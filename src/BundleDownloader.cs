/*
 * Downloads every character definition and then every stage definition, one at a time, through the
 * GameManager's character and stage managers, and tracks progress and a final outcome. StartLoad
 * clears isDone and runs LoadingCoroutine, which sends one request and then yields frame by frame
 * until one of the four manager callbacks clears waitingRetrieval. Those callbacks are subscribed
 * in Awake and removed in OnDestroy, and they don't check which identifier answered. A failure
 * callback sets fail, which ends the run with OnLoadFail and isDone set; otherwise OnLoadSuccess
 * fires once the stages are done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Extensions.System;
using UnityEngine;

public class BundleDownloader : MonoBehaviour
{
    #region Propiedades
    private List<int> loadedIdentifiers;
    /// <summary>
    /// True while one request is in flight; the coroutine polls it and any of the four callbacks
    /// clears it.
    /// </summary>
    private bool waitingRetrieval;
    private bool fail;

    /// <summary>
    /// Fraction of finished items, from 0 to 1, set after each successful item.
    /// </summary>
    private float percentage;
    private bool isDone;

    public bool IsDone
    {
        get { return isDone; }
    }

    public string Percentage
    {
        // Scaled to a whole-number percent with no decimals, e.g. 0.25 gives "25%".
        get { return string.Format("{0:0}%", percentage * 100); }
    }

    public bool IsFail
    {
        get { return fail; }
    }
    #endregion

    #region Mètodos

    private void Awake()
    {
        // These four subscriptions must stay paired with the removals in OnDestroy.
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadFail += OnCharacterDownloadFail;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnCharacterDownloadSuccess;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadFail += OnStageDownloadFail;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadSuccess += OnStageDownloadSuccess;
    }

    private void OnDestroy()
    {
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadFail -= OnCharacterDownloadFail;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnCharacterDownloadSuccess;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadFail -= OnStageDownloadFail;
        Singleton<GameManager>.Instance.StageManager.OnStageLoadSuccess -= OnStageDownloadSuccess;
    }

    public void StartLoad()
    {
        // Only isDone is reset here; fail is reset at the start of the coroutine itself.
        isDone = false;
        StartCoroutine(LoadingCoroutine());
    }

    private void OnCharacterDownloadFail(string errorMessage)
    {
        // fail is set before waitingRetrieval is cleared, so the coroutine sees the failure as
        // soon as it stops waiting.
        fail = true;
        waitingRetrieval = false;
    }

    private void OnCharacterDownloadSuccess(int identifier)
    {
        waitingRetrieval = false;
    }

    private void OnStageDownloadFail(string errorMessage)
    {
        fail = true;
        waitingRetrieval = false;
    }

    private void OnStageDownloadSuccess(StageDefinition def)
    {
        waitingRetrieval = false;
    }

    public IEnumerator LoadingCoroutine()
    {
        fail = false;
        // Waits one frame before reading the identifier lists.
        yield return null;
        IList<int> characterIds = Singleton<GameManager>.Instance.CharacterManager.GetAllIdentifiers();
        IList<int> stageIds = Singleton<GameManager>.Instance.StageManager.StageIdentifiers;

        int itemCounter = 0;
        // With 3 characters and 2 stages, totalItems is 5, and percentage reaches 0.8 after the
        // fourth item. If both lists are empty, no division happens and success is raised straight
        // away.
        int totalItems = characterIds.Count + stageIds.Count;

        foreach (int characterIdentifier in characterIds)
        {
            waitingRetrieval = true;
            Singleton<GameManager>.Instance.CharacterManager.RetrieveFullCharacter(characterIdentifier);

            // Polls once per frame; if no callback ever arrives, the coroutine keeps waiting.
            while (waitingRetrieval)
                yield return null;

            // A failed item is not counted, so percentage keeps its last value.
            if (fail)
            {
                OnLoadFail();
                isDone = true;
                yield break;
            }

            itemCounter++;
            percentage = itemCounter.DivideAsFloat(totalItems);
        }

        foreach (int stageIdentifier in stageIds)
        {
            waitingRetrieval = true;
            Singleton<GameManager>.Instance.StageManager.LoadStageDefinition(stageIdentifier);

            while (waitingRetrieval)
                yield return null;

            if (fail)
            {
                OnLoadFail();
                isDone = true;
                yield break;
            }

            itemCounter++;
            percentage = itemCounter.DivideAsFloat(totalItems);
        }
        OnLoadSuccess();
        isDone = true;
    }
    #endregion

    #region Eventos
    /// <summary>
    /// Empty default handlers let the coroutine raise these events with no subscribers without a
    /// null check.
    /// </summary>
    public event Action OnLoadFail = () => { };
    public event Action OnLoadSuccess = () => { };
    #endregion
}
