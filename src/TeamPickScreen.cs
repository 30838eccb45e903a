/*
 * Lets the player choose a team of three from unlocked characters and reports their identifiers on
 * Continue. OnShow clears the pick and rebuilds one button per unlocked character, sorted by
 * identifier. Presses arrive through the static CharacterButton.OnPointerUp and add or remove a
 * character. After each change, the button toggles, the 3D previews under the tagged holder
 * transforms and the TeamPanel portraits are all refreshed from selectedTeam. A character whose
 * definition is not downloaded is requested from the character manager, whose download-success
 * event redraws the previews.
 */
using Extensions.System.Colections;
using Extensions.UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In this screen, users can pick three characters from their roster to take into a battle.
/// </summary>
public class TeamPickScreen : BaseScreen
{
    #region Fields
    #region Button creation data
    [Header("Button creation data")]
    [SerializeField] private CharacterButton characterSelectionButtonPrefab;
    [SerializeField] private Transform characterSelectionButtonHolder;
    #endregion
    #region Team display data
    [Header("Team display data")]
    [SerializeField] private TeamPanel teamPanel;
    #endregion
    /// <summary>
    /// Children of the object tagged TeamTransformHolders; slot i shows selectedTeam[i], so there
    /// must be at least as many holders as picks.
    /// </summary>
    private Transform[] characterHolders;
    private List<CharacterButton> characterSelectionButtons;
    /// <summary>
    /// Ordered picks, at most three; the order sets both the preview slot and the panel slot of
    /// each character.
    /// </summary>
    private List<GameCharacter> selectedTeam = new List<GameCharacter>();
    private GameObject characterPrefab;
    #endregion

    #region Events
    public event Action OnBackButtonPress = () => { };
    public event Action<IEnumerable<int>> OnContinueButtonPress = (a) => { };
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // Passing false builds the panel with portraits only and no health bars.
        teamPanel.CreateControls(false);

        GameObject go_TeamTransformHolders = GameObject.FindGameObjectWithTag("TeamTransformHolders");
        if (go_TeamTransformHolders != null)
        {
            characterHolders = go_TeamTransformHolders.transform.ChildrenAsComponents<Transform>().ToArray();
        }

        CharacterButton.OnPointerUp += OnCharacterButtonPointerUp;
        GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }

    private void OnDestroy()
    {
        CharacterButton.OnPointerUp -= OnCharacterButtonPointerUp;
        // Checked so that unsubscribing does nothing when the game manager is already gone as this
        // screen is destroyed.
        if (GameManager.Instance != null)
            GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
    }

    public override void OnShow()
    {
        base.OnShow();
        // Every show starts a new pick, as the rebuilt buttons and the cleared previews show.
        selectedTeam.Clear();
        UpdateTeamDisplay();
        CreateCharacterButtons();
    }

    private void CreateCharacterButtons()
    {
        characterSelectionButtonHolder.DestroyChildren();
        characterSelectionButtons = new List<CharacterButton>();
        foreach(GameCharacter character in GameManager.Instance.CharacterManager.GetAllCharacters())
        {
            
            if (! GameManager.Instance.PersistentData.IsCharacterUnlocked(character.Identifier))
            {
                continue;
            }
                

            CharacterButton instanceButton = Instantiate(characterSelectionButtonPrefab);
            instanceButton.LinkedCharacter = character;
            instanceButton.SetLevel(character.Level);
            instanceButton.CharacterSprite = character.Portrait;
            instanceButton.transform.SetParent(characterSelectionButtonHolder, false);
            characterSelectionButtons.Add(instanceButton);
        }

        // The comparison is the identifier difference, so lower identifiers come first: 3 sorts
        // before 7 because 3 - 7 is negative.
        characterSelectionButtonHolder.SortChildren<CharacterButton>((CharacterButton b1, CharacterButton b2) =>
        {
            return b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier;
        });
    }
    #region Callbacks from UI events
    void OnCharacterButtonPointerUp(GameCharacter selectedCharacter)
    {
        // Button events are static and arrive even while this screen is hidden, so they are
        // ignored unless it is shown.
        if (!Shown)
            return;
        
        //Before comparison was LinkedCharacter == selectedCharacter
        //but we need to compare by id now that we have a proper
        //definition with a proper stats object under
        if (!selectedTeam.Exists((GameCharacter character) => character.Identifier == selectedCharacter.Identifier) && selectedTeam.Count < 3)
        {
            // A new pick is appended only while fewer than three are chosen; pressing a fourth
            // different character matches neither branch and changes nothing.
            selectedTeam.Add(selectedCharacter);
            UpdateCharacterSelectionButtons();
            UpdateCharacterHolders();
            UpdateTeamDisplay();
        }
        else if (selectedTeam.Exists((GameCharacter character) => character.Identifier == selectedCharacter.Identifier))
        {
            // This branch handles a press on a character already in the team; List.Remove matches
            // the passed object by Equals, and a removal shifts later picks down one slot.
            selectedTeam.Remove(selectedCharacter);
            UpdateCharacterSelectionButtons();
            UpdateCharacterHolders();
            UpdateTeamDisplay();
        }
    }

    private void UpdateCharacterSelectionButtons()
    {
        foreach(CharacterButton characterSelectionButton in characterSelectionButtons)
        {
            if (selectedTeam.Exists((GameCharacter c) => c.Identifier == characterSelectionButton.LinkedCharacter.Identifier))
            {
                characterSelectionButton.IsToggled = true;
            }
            else
            {
                characterSelectionButton.IsToggled = false;
            }
        }
    }

    private void UpdateTeamDisplay()
    {
        for (int i = 0; i < teamPanel.TeamCharacterDisplayCount; i++)
        {
            // Slots past the current pick are cleared: with two picks, slot 2 gets a null sprite,
            // which hides it, and zero stars.
            teamPanel.GetCharacterDisplay(i).CharacterSprite = i < selectedTeam.Count ? selectedTeam[i].Portrait : null;
            teamPanel.GetCharacterDisplay(i).SetObtainedStarCount(i < selectedTeam.Count ? selectedTeam[i].Level : 0);
        }
    }

    private void UpdateCharacterHolders()
    {
        // All previews are destroyed and rebuilt from selectedTeam on each change, so preview slot
        // i always matches pick i.
        foreach (Transform t in characterHolders)
        {
            t.DestroyChildren();
        }

        for (int i = 0; i < selectedTeam.Count; i++)
        {
            Transform characterHolder = characterHolders[i];
            int characterId = selectedTeam[i].Identifier;

            // A character that is not yet downloaded leaves its slot empty and starts a fetch;
            // OnFullCharacterRetrieved rebuilds the previews when a download succeeds.
            if(GameManager.Instance.CharacterManager.IsCharacterDownloaded(characterId)) 
            {
                GameCharacter c = GameManager.Instance.CharacterManager.GetCharacter(characterId);
                characterPrefab = Instantiate(c.CharacterDefinition.characterPrefab);
                characterPrefab.transform.SetParent(characterHolder, false);
                characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
                // The rotation comes from a SelectionParameters component on the character prefab,
                // which this line requires.
                characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);
                SkinnedMeshRenderer smr = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
                if (smr != null)
                {
                    // Renderer.materials returns this renderer's own material instances, so the
                    // outline shader and values apply to this preview only.
                    foreach(Material material in smr.materials)
                    {                        
                        material.shader = Shader.Find("Hidden/Toony Colors Pro 2/Variants/Mobile Outline");
                        material.SetFloat("_Outline", 600);
                        material.SetFloat("_RampThreshold", 0.3f);
                        material.SetFloat("_RampSmooth", 1f);
                    }
                }
            }
            else
            {
                GameManager.Instance.CharacterManager.RetrieveFullCharacter(characterId);
            }
        }
    }

    /// <summary>
    /// The identifier is not used; every slot is rebuilt, which also covers several downloads
    /// finishing one after another.
    /// </summary>
    void OnFullCharacterRetrieved(int characterId)
    {
        if (!Shown)
            return;
        
        UpdateCharacterHolders();
    }

    public void BackButtonAction()
    {
        foreach (Transform t in characterHolders)
        {
            t.DestroyChildren();
        }
        OnBackButtonPress();
    }

    public void ContinueButtonAction()
    {
        // With fewer than three picks, only a message in Spanish or English, chosen by
        // CurrentLanguage, is shown and no event is raised.
        if (selectedTeam.Count < 3)
        {
            MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
            popup.TitleText = Localization.GetString("Popup.LeaveOnline.Title");
            popup.CaptionText = Localization.CurrentLanguage == "es" ? "Debes seleccionar a tres personajes antes de continuar." : "You must select three different characters to proceed.";
            popup.ButtonText = Localization.CurrentLanguage == "es" ? "Entendido" : "OK";
            return;
        }

        // Previews are cleared before leaving, as on Back, so they do not stay in the holders
        // under the next screen.
        foreach (Transform t in characterHolders)
        {
            t.DestroyChildren();
        }

        // Identifiers are reported in pick order, for example 7, 3, 12 when the characters were
        // picked in that order.
        OnContinueButtonPress(selectedTeam.ConvertItems((GameCharacter gc) => gc.Identifier));
    }
    #endregion
}
