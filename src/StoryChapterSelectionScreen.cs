/*
 * Shows the story chapters as buttons, previews the chosen chapter's map and reports the chapter
 * the player confirms. On every show, OnShow marks which button matches the saved chapter in
 * progress and then selects the first button through the same handler that static ChapterButton
 * clicks reach, so selectedChapterButton is set before Continue can be pressed. Continue raises
 * OnContinueConfirm at once, unless another chapter is saved as in progress; then a yes/no popup
 * asks first, and its positive answer raises the same event.
 */
using Extensions.UnityEngine;
using System;
using UnityEngine;

/// <summary>
/// Lets the user pick a story chapter to play.
/// </summary>
public class StoryChapterSelectionScreen : BaseScreen
{
    [SerializeField] private ChapterButton[] chapterButtons;
    [SerializeField] private Transform mapPreviewHolder;
    [SerializeField] private AudioClip uiBeep;

    /// <summary>
    /// Written only by OnChapterButtonClicked; ContinueButtonAction and OnPositiveResponse read it,
    /// so OnShow has to run before either of them.
    /// </summary>
    private ChapterButton selectedChapterButton;

    #region Events
    public event Action OnBackButtonPress = () => { };
    public event Action<StoryChapter> OnContinueConfirm = (a) => { };
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // The click event is static, so the handler is removed again in OnDestroy to stop a
        // destroyed screen from still receiving clicks.
        ChapterButton.OnChapterButtonClick += OnChapterButtonClicked;
    }

    private void OnDestroy()
    {
        ChapterButton.OnChapterButtonClick -= OnChapterButtonClicked;
    }

    public override void OnShow()
    {
        foreach(ChapterButton cb in chapterButtons)
        {
            // Only the button whose chapter matches the saved identifier is marked in progress;
            // UpdateState then redraws each button with its new flag.
            cb.IsChapterInProgress = GameManager.Instance.PersistentData.currentChapterIdentifier == cb.StoryChapter.Identifier;
            cb.UpdateState();
        }
        // Selecting the first button on each show resets the preview and the selection, and
        // requires chapterButtons to hold at least one entry.
        OnChapterButtonClicked(chapterButtons[0]);
    }
    #region Callbacks from UI events
    public void BackButtonAction()
    {
        OnBackButtonPress();
    }

    public void ContinueButtonAction()
    {//continuar o sobreescribir
        int chapterStarterValue = selectedChapterButton.StoryChapter.Identifier;

        // A negative saved identifier counts as no chapter in progress: with a saved -1, or with a
        // saved value equal to the chosen chapter, play continues without a warning.
        if (GameManager.Instance.PersistentData.currentChapterIdentifier < 0 || GameManager.Instance.PersistentData.currentChapterIdentifier == chapterStarterValue)
        {
            OnContinueConfirm(selectedChapterButton.StoryChapter);
            return;
        }

        // Any other saved chapter is in progress, so the confirmation instead comes from the
        // popup's positive answer through OnPositiveResponse.
        YesNoPopup popup = PopupManager.Instance.ShowPopup<YesNoPopup>();
        popup.TitleText = "¡Cuidado!";
        popup.CaptionText = "Perderás todo el progreso de otro de los capítulos si continúas.";
        popup.NegativeButtonText = "Atrás";
        popup.PositiveButtonText = "Continuar";
        popup.OnPositiveResponse += OnPositiveResponse;
    }
    #endregion
    void OnChapterButtonClicked(ChapterButton clickedChapterButton)
    {
        // Clearing the holder first keeps only the current chapter's preview under it.
        mapPreviewHolder.DestroyChildren();

        if (clickedChapterButton.VillainFoesPreviewMap != null)
        {
            GameObject mapPreview = Instantiate(clickedChapterButton.VillainFoesPreviewMap);
            mapPreview.transform.SetParent(mapPreviewHolder, false);
        }

        foreach (ChapterButton cb in chapterButtons)
            cb.IsSelected = cb == clickedChapterButton;

        selectedChapterButton = clickedChapterButton;

        AudioManager.Instance.PlaySoundEffect(uiBeep);
    }

    private void OnPositiveResponse()
    {
        OnContinueConfirm(selectedChapterButton.StoryChapter);
    }
}
