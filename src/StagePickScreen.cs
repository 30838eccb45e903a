/*
 * Lets the player step through the stage identifiers that are copied from the stage manager in
 * Awake, and shows the name and preview of the stage at the selected index. Previous and next move
 * the index by one and pass it through IntegerExtensions.Mod with the list count before the
 * display is refreshed. Continue raises an event carrying the selected identifier, and back raises
 * a plain event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.Collections.Generic;

using Extensions.System;

public class StagePickScreen : BaseScreen
{
    public event System.Action      OnBackButtonPress     = () => {};
    public event System.Action<int> OnContinueButtonPress = (a) => {};

    [SerializeField] private   TextMeshProUGUI       stageNameText = null;
    [SerializeField] private   Image                 stagePreviewImage = null;

    /// <summary>
    /// This is a copy taken once in Awake, so later changes to the manager's identifiers are not
    /// seen by this screen. The list needs at least one entry, because UpdateUI indexes it straight
    /// away.
    /// </summary>
    private   List<int> stageIdentifierList;

    private   int selectedIndex     = 0;

    protected override void Awake()
    {
        base.Awake();

        stageIdentifierList = new List<int>(Singleton<GameManager>.Instance.StageManager.StageIdentifiers);

        UpdateUI();
    }

    private void UpdateUI()
    {
        GameStage stage = Singleton<GameManager>.Instance.StageManager.GetGameStage(stageIdentifierList[selectedIndex]);

        stageNameText.text      = stage.Name;
        stagePreviewImage.sprite = stage.Preview;
    }

    public void PreviousButtonAction()
    {
        // The index is moved by one and reduced against the list count. From index 0 with three
        // stages, Mod receives -1 and 3.
        selectedIndex = IntegerExtensions.Mod(selectedIndex - 1, stageIdentifierList.Count);
        UpdateUI();
    }

    public void NextButtonAction()
    {
        selectedIndex = IntegerExtensions.Mod(selectedIndex + 1, stageIdentifierList.Count);
        UpdateUI();
    }
    
    public void BackButtonAction()
    {
        OnBackButtonPress();
    }

    public void ContinueButtonAction()
    {
        OnContinueButtonPress(stageIdentifierList[selectedIndex]);
    }
}
