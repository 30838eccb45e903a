/*
 * Relays the battle and retreat UI button actions to subscribers as events. The serialized team
 * panel and node list are held here but not read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryChapterSceneManager : MonoBehaviour
{
    [SerializeField]
    private TeamPanel teamPanel;

    [SerializeField]
    private List<StoryNode> storyNodes;

    /// <summary>
    /// Each event starts with an empty handler, so Invoke works even with no subscribers.
    /// </summary>
    public event Action OnRetreatButtonPress = () => { };

    public event Action OnBattleButtonPress = () => { };

    private void Awake()
    {
        
    }

    private void OnDestroy()
    {
    }

    public void BattleButtonAction()
    {
        OnBattleButtonPress.Invoke();
    }

    public void RetreatButtonAction()
    {
        OnRetreatButtonPress.Invoke();
    }
}
