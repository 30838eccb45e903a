using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Class that defines the gym training interface
/// </summary>
public class GymScreen : BaseScreen
{
    /// <summary>
    /// Reference to the slot where the training's character image will be displayed
    /// </summary>
    [SerializeField] private CharacterButton trainingCharacterDisplay;
    /// <summary>
    /// Reference to the text where the training's character remaining time will be displayed
    /// </summary>
    [SerializeField] private TextMeshProUGUI trainingCharacterTime;

    /// <summary>
    /// Shown only while a character is training.
    /// </summary>
    [SerializeField] private GameObject fastForwardButton;

    /// <summary>
    /// Server time at the moment the screen was shown, advanced locally by screenShowSeconds.
    /// </summary>
    private DateTime screenShowTimestamp = DateTime.Today;
    private bool screenShowTimestampValid;
    private float screenShowSeconds;

    /// <inheritdoc/>
    public event Action OnPracticeButtonPressed = delegate { };
    /// <inheritdoc/>
    public event Action OnTrainButtonPressed = delegate { };
    /// <inheritdoc/>
    public event Action OnTrainSkipButtonPressed = delegate { };
    /// <inheritdoc/>
    public event Action OnBackButtonPressed = delegate { };

    public void Update()
    {
        // Seconds accumulate from the server reply, which resets them.
        screenShowSeconds += Time.deltaTime;
        if (screenShowTimestampValid)
        {
            // Ticks only after the server time has arrived, so no countdown is drawn from an unset
            // clock.
            TimeSpan remainingTime = Singleton<GameManager>.Instance.PersistentData.RemainingTrainingTime(screenShowTimestamp.AddSeconds(screenShowSeconds));
            if (remainingTime < TimeSpan.Zero)
            {
                // Finished training shows 00:00:00 instead of negative values.
                remainingTime = TimeSpan.Zero;
            }
            // Days are dropped, so 1 day 2 h 3 min 4 s shows as 02:03:04.
            trainingCharacterTime.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    /// <inheritdoc/>
    public override void OnShow()
    {
        base.OnShow();
        // A negative identifier means no character is in training.
        if (Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier >= 0)
        {
            trainingCharacterDisplay.gameObject.SetActive(true);
            trainingCharacterTime.gameObject.SetActive(true);
            fastForwardButton.SetActive(true);
            GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(Singleton<GameManager>.Instance.PersistentData.trainingCharacterIdentifier);
            trainingCharacterDisplay.CharacterSprite = character.Portrait;
            trainingCharacterDisplay.SetLevel(character.Level);
        }
        else
        {
            trainingCharacterDisplay.gameObject.SetActive(false);
            trainingCharacterTime.gameObject.SetActive(false);
            fastForwardButton.SetActive(false);
        }

        // The callback may arrive after OnHide; it still marks the timestamp valid.
        Singleton<GameManager>.Instance.TimeManager.RequestTimeWithCallback((TimeManagerResult time) =>
        {
            screenShowTimestampValid = true;
            screenShowTimestamp = time.AsDateTime;
            screenShowSeconds = 0f;
        });
    }

    /// <inheritdoc/>
    public override void OnHide()
    {
        // Stops the countdown; base.OnHide is not called here.
        screenShowTimestampValid = false;
    }

    /// <summary>
    /// Handles what happens when a menu item is pressed
    /// </summary>
    /// <param name="itemIndex">The item index, 0 = practice, 1 = train, 2 = fast forward, 3 = go back</param>
    public void GymMenuItemClick(int itemIndex)
    {
        switch(itemIndex)
        {
            case 0: OnPracticeButtonPressed(); break;
            case 1: OnTrainButtonPressed(); break;
            case 2: OnTrainSkipButtonPressed(); break;
            // Any index other than 0 to 2 acts as Back.
            default: OnBackButtonPressed(); break;
        }
    }
}
