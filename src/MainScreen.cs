using UnityEngine;
using System;
using Extensions.System;

/// <summary>
/// Class that manages the layout of the main menu screen
/// </summary>
public class MainScreen : BaseScreen
{
    /// <summary>
    /// Reference to the object that shows the daily reward popup
    /// </summary>
    [SerializeField] private GameObject dailyRewardButton;
    /// <summary>
    /// Hidden by default and shown only for players who are not guests.
    /// </summary>
    [SerializeField] private GameObject achievementsButton;
    [SerializeField] private ChildEnabler prestigeDisplay;

    /// <summary>
    /// Latest time retrieved, so that we can update
    /// </summary>
    private TimeManagerResult lastTime;

    /// <inheritdoc/>
    public event Action OnStoryModeButtonPress = delegate { };
    /// <inheritdoc/>
    public event Action OnVersusModeButtonPress = delegate { };
    /// <inheritdoc/>
    public event Action OnTrainingModeButtonPress = delegate { };
    /// <inheritdoc/>
    public event Action OnCollectionButtonPress = delegate { };

    /// <inheritdoc/>
    protected override void Awake()
    {
        base.Awake();

        // The subscription lives as long as the screen, so time replies also arrive while it is
        // hidden.
        Singleton<GameManager>.Instance.TimeManager.OnTimeRetrieved += TimeManager_OnTimeRetrieved;

        if (!PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.IsGuest)
        {
            achievementsButton.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.TimeManager.OnTimeRetrieved -= TimeManager_OnTimeRetrieved;
        }
    }

    /// <inheritdoc/>
    public override void OnShow()
    {
        base.OnShow();

        // Prompt to rate once more than five minutes (300 s) of real time have passed since app
        // start, unless it was already shown.
        if (PlayerPrefs.GetInt("RateMeShown") == 0 && Time.realtimeSinceStartup > 5 * 60)
        {
            Singleton<PopupManager>.Instance.ShowPopup<RateMePopup>();            
        }

        //Check for force rate me
        if (PlayerPrefs.GetInt("DoRate", 0) == 1 && PlayerPrefs.GetInt("RateMeShown") == 0)
        {
            Singleton<PopupManager>.Instance.ShowPopup<RateMePopup>();
        }

        // One child is enabled per prestige level.
        prestigeDisplay.SetEnabledChildCount(Singleton<GameManager>.Instance.PersistentData.prestige);

        // Hidden until a time reply shows that a new day has begun since the last claim.
        dailyRewardButton.SetActive(false);
        Singleton<GameManager>.Instance.TimeManager.RequestTime();
    }

    #region UI buttons

    /// <summary>
    /// Handling what happens when the Story button is pressed
    /// </summary>
    public void StoryModeButtonAction()
    {
        OnStoryModeButtonPress();
    }

    /// <summary>
    /// Handling what happens when the versus button is pressed
    /// </summary>
    public void VersusModeButtonAction()
    {
        OnVersusModeButtonPress();
    }

    /// <summary>
    /// Handling what happens when the Training button is pressed
    /// </summary>
    public void TrainingModeButtonAction()
    {
        OnTrainingModeButtonPress();
    }

    /// <summary>
    /// Handling what happens when the collection button is pressed
    /// </summary>
    public void CollectionButtonAction()
    {
        OnCollectionButtonPress();
    }

    /// <summary>
    /// Handling what happens when the daily reward button is pressed
    /// </summary>
    public void DailyRewardButtonAction()
    {
        dailyRewardButton.SetActive(false);
        Singleton<PopupManager>.Instance.ShowPopup<DailyRewardPopup>();
        // Uses the time from the latest reply, so the claim day follows the server clock rather
        // than the device clock.
        Singleton<GameManager>.Instance.PersistentData.timestampOfLastDailyReward = lastTime.AsDateTime.ToUnixMillisecs();
        PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(Singleton<GameManager>.Instance.PersistentData);
    }

    /// <summary>
    /// Handle the time request result, if the screen is displayed
    /// </summary>
    private void TimeManager_OnTimeRetrieved(TimeManagerResult time)
    {
        lastTime = time;
        DateTime lastDay = Singleton<GameManager>.Instance.PersistentData.timestampOfLastDailyReward.ToDateTimeFromUnixMillisecs().Date;
        DateTime currentDay = time.AsDateTime.Date;
        // Compares calendar dates only, so a claim at 23:59 allows another at 00:00 the next day.
        dailyRewardButton.SetActive(currentDay > lastDay);
    }

    #endregion UI buttons

    #region Leaderboard

    /// <summary>
    /// Show the achievements UI
    /// </summary>
    public void ShowAchievements()
    {
        UM_GameServiceManager.Instance.ShowAchievementsUI();        
    }

    #endregion Leaderboard
}
