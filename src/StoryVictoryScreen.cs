/*
 * Raises OnContinuePress from the continue control and, when shown, unlocks the season-finish
 * achievement only if saved flag 4 is unset, then sets and saves that flag so later shows skip it.
 */
using PriledexSystem;
using SA.Common.Pattern;
using UnityEngine;
using System;

public class StoryVictoryScreen : BaseScreen
{
    public event Action OnContinuePress = () => { };

    public void ContinueAction()
    {
        OnContinuePress();
    }

    public override void OnShow()
    {
        if (!GameManager.Instance.PersistentData.achievements[4])
        {
            UM_GameServiceManager.Instance.UnlockAchievement("achievement_finish_the_season");
            GameManager.Instance.PersistentData.achievements[4] = true;
            IdentityManager.Instance.Save<PersistentData>(GameManager.Instance.PersistentData);
        }
    }
}
