/*
 * Resolves stage identifiers to stage definitions, loading them on demand through the game
 * manager's dynamic asset manager. LoadStageDefinition either answers from a definition the stage
 * already holds or starts an asynchronous load and records the pair of stage identifier and
 * request id. The asset manager's success and error events, subscribed in Awake and removed in
 * OnDestroy, are matched against those recorded pairs. A loaded definition is stored on its stage,
 * so later calls for that identifier succeed at once. Callers get results only through
 * OnStageLoadSuccess and OnStageLoadFail.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Extensions.System.Colections;
using Extensions.Tuple;

public class StageManager : MonoBehaviour
{
    // =================================
    // - Variables
    // =================================

    [SerializeField]
    private StageSet stageSet;
    /// <summary>
    /// Pending loads as (stage identifier, asset request id) pairs; Item2 is the id the asset
    /// manager's callbacks report.
    /// </summary>
    private List<Extensions.Tuple.Tuple<int, int>> stageRequests;
    /// <summary>
    /// Both events start with an empty handler, so raising them needs no null check when nobody has
    /// subscribed.
    /// </summary>
    public event Action<StageDefinition> OnStageLoadSuccess = (StageDefinition a) => {};
    public event Action<string> OnStageLoadFail = (string a) => {};

    public IList<int> StageIdentifiers
    {
        get
        {
            return stageSet.Stages.ConvertItems((stage) => { return stage.Identifier; });
        }
    }

    public IList<string> StageNames
    {
        get
        {
            return stageSet.Stages.ConvertItems((stage) => { return stage.Name; });
        }
    }
    
    private void Awake()
    {
        stageRequests = new List<Extensions.Tuple.Tuple<int, int>>();
        stageSet.Clean();
        Singleton<GameManager>.Instance.DynamicAssetManager.OnAssetLoadError += OnDynamicAssetLoadError;
        Singleton<GameManager>.Instance.DynamicAssetManager.OnAssetLoadSuccess += OnDynamicAssetLoadSuccess;
    }

    private void OnDestroy()
    {
        GameManager instance = Singleton<GameManager>.Instance;

        if (instance != null)
        {
            instance.DynamicAssetManager.OnAssetLoadError -= OnDynamicAssetLoadError;
            instance.DynamicAssetManager.OnAssetLoadSuccess -= OnDynamicAssetLoadSuccess;
        }
    }
    
    public GameStage GetGameStage(int identifier)
    {
        return stageSet.Stages.Find((stage) => 
        {
            return stage.Identifier == identifier;
        });
    }

    public void LoadStageDefinition(int identifier)
    {
        // Fast path: a stage whose definition is already held is reported synchronously, before
        // this method returns.
        GameStage stageInfo = stageSet.Stages.Find((stage) => 
        { 
            return stage.Identifier == identifier && stage.StageDefinition != null; 
        });

        if (stageInfo != null)
        {
            OnStageLoadSuccess(stageInfo.StageDefinition);
        }
        else
        {
            GameStage stageToLoad = stageSet.Stages.Find((stage) => 
            { 
                return stage.Identifier == identifier; 
            });

            if (stageToLoad != null)
            {
                // Calling again for the same identifier before this load ends starts a second
                // request, which gets its own entry and is matched by its own id.
                int requestId = Singleton<GameManager>.Instance.DynamicAssetManager.LoadAssetAsync<StageDefinition>(stageToLoad.DefinitionPath.androidResourcePath);
                stageRequests.Add(Extensions.Tuple.Tuple.Create(identifier, requestId));
            }
            else
            {
                OnStageLoadFail("Stage does not exist.");
            }
        }
    }
    
    private StageOptions StageDefinitionToOptions(StageDefinition stageDefinition)
    {
        return new StageOptions()
        {
            stageName = string.Empty,
            prefab = stageDefinition.prefab,
            screenshot = stageDefinition.screenshot,
            leftBoundary = stageDefinition.leftBoundary,
            rightBoundary = stageDefinition.rightBoundary,
            groundFriction = stageDefinition.groundFriction
        };
    }
        
    private void OnDynamicAssetLoadError(int requestId, string message)
    {
        // The asset manager is shared, so results for request ids not recorded here belong to
        // other callers and are ignored.
        if (stageRequests.Exists((request) => { return request.Item2 == requestId; }))
        {
            stageRequests.RemoveAll((request) => { return request.Item2 == requestId; });
            OnStageLoadFail(message);
        }
    }

    private void OnDynamicAssetLoadSuccess(int requestId, UnityEngine.Object o)
    {
        if (stageRequests.Exists((item) => { return item.Item2 == requestId; }))
        {
            // Get the stage identifier.
            int stageIdentifier = stageRequests.Find((r) => { return r.Item2 == requestId; }).Item1;
            
            // Remove the request from the list.
            stageRequests.RemoveAll((r) => { return r.Item2 == requestId; });

            // Assign the definition to the pertinent stage.
            GameStage stageFound = stageSet.Stages.Find((stage) => { return stage.Identifier == stageIdentifier; });
            // Storing the definition on the stage lets the fast path in LoadStageDefinition serve
            // later requests for this identifier without loading.
            stageFound.StageDefinition = (StageDefinition) o;            
            OnStageLoadSuccess((StageDefinition) o);
        }
    }
}
