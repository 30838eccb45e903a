/*
 * Lets the player pick one of their unlocked characters and previews its 3D model. OnShow resets
 * the selection display and builds one button per unlocked character. A press on any
 * CharacterButton raises its static OnPointerUp event, which fills the display and then either
 * places the model at once, when the character's full data is already downloaded, or asks the
 * character manager to retrieve it; the manager's success event leads to the same placement
 * method. Back and Continue clear the placed model and raise events for the owner, and Continue
 * passes the chosen identifier.
 */
using System;
using Extensions.UnityEngine;
using Extensions.UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterPickScreen : BaseScreen
{
    [SerializeField] private CharacterButton characterSelectionButtonPrefab;
    [SerializeField] private Transform characterSelectionButtonHolder;
    [SerializeField] private TextMeshProUGUI selectedCharacterNameText;
    [SerializeField] private CharacterButton selectedCharacterDisplay;

    /// <summary>
    /// Scene object tagged "Respawn" that holds the preview model; it is looked up again on each
    /// placement and emptied on hide, back and continue.
    /// </summary>
    private GameObject characterHolder;
    private GameObject characterPrefab;

    /// <summary>
    /// True only between OnShow and OnHide, Continue or destruction; model placement is skipped
    /// while it is false.
    /// </summary>
    private bool showLoadedCharacter;

    // Events
    public event Action OnBackButtonPress = delegate { };
    public event Action<int> OnContinueButtonPress = delegate { };

    protected override void Awake()
    {
        base.Awake();

        // OnPointerUp is a static event, so the handler is removed in OnDestroy; otherwise presses
        // would keep reaching a destroyed screen.
        CharacterButton.OnPointerUp += ShowSelectedCharacterInfo;
        GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }

    private void OnDestroy()
    {
        this.showLoadedCharacter = false;
        CharacterButton.OnPointerUp -= ShowSelectedCharacterInfo;

        // The GameManager instance can already be gone during teardown, hence the null check
        // before unsubscribing.
        if ( GameManager.Instance != null ) GameManager.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
    }

    public override void OnShow()
    {
        base.OnShow();
        this.showLoadedCharacter = true;

        this.selectedCharacterNameText.text = Localization.GetString( "MainMenu.Label.PickACharacter" );
        // An empty sprite and a fully transparent tint show an empty slot, and the null link makes
        // Continue and late downloads be ignored until a character is pressed.
        this.selectedCharacterDisplay.CharacterSprite = null;
        this.selectedCharacterDisplay.CharacterColor = Color.white.WithAlpha( 0f );
        this.selectedCharacterDisplay.LinkedCharacter = null;
        CreateCharacterButtons();
    }

    public override void OnHide()
    {
        base.OnHide();

        if ( this.characterHolder != null ) this.characterHolder.transform.DestroyChildren();
        this.showLoadedCharacter = false;
    }

    // Create selection buttons for each of the unlocked characters.
    private void CreateCharacterButtons()
    {
        // Old buttons are destroyed first, so showing the screen again does not stack duplicates.
        this.characterSelectionButtonHolder.DestroyChildren();

        foreach ( GameCharacter character in GameManager.Instance.CharacterManager.GetAllCharacters() )
        {
            if ( GameManager.Instance.PersistentData.IsCharacterUnlocked( character.Identifier ) )
            {
                CharacterButton characterButton = Instantiate( this.characterSelectionButtonPrefab );
                characterButton.LinkedCharacter = character;
                characterButton.SetLevel( character.Level );
                characterButton.CharacterSprite = character.Portrait;
                characterButton.transform.SetParent( this.characterSelectionButtonHolder, false );
            }
        }

        // The comparison subtracts identifiers: with ids 3 and 1 it returns 2, which puts the id-1
        // button first under the usual Comparison convention.
        this.characterSelectionButtonHolder.SortChildren<CharacterButton>( ( b1, b2 ) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier );
    }

    private void ShowSelectedCharacterInfo( GameCharacter character )
    {
        this.selectedCharacterNameText.text = character.Name;

        this.selectedCharacterDisplay.LinkedCharacter = character;
        this.selectedCharacterDisplay.CharacterSprite = character.Portrait;
        this.selectedCharacterDisplay.SetLevel( character.Level );

        int characterIdentifier = character.Identifier;

        // Both branches end in OnFullCharacterRetrieved: directly when the data is present,
        // otherwise through the download-success event subscribed in Awake.
        if ( GameManager.Instance.CharacterManager.IsCharacterDownloaded( characterIdentifier ) )
        {
            OnFullCharacterRetrieved( characterIdentifier );
        }
        else
        {
            GameManager.Instance.CharacterManager.RetrieveFullCharacter( characterIdentifier );
        }
    }

    private void OnFullCharacterRetrieved( int characterId )
    {
        // Downloads can finish after the screen is hidden or confirmed, or after another pick;
        // this flag and the selected character drop those late results.
        if ( !this.showLoadedCharacter ) return;
        if ( this.selectedCharacterDisplay.LinkedCharacter == null || this.selectedCharacterDisplay.LinkedCharacter.Identifier != characterId ) return;

        this.characterHolder = GameObject.FindGameObjectWithTag( "Respawn" );

        if ( this.characterHolder != null )
        {
            this.characterHolder.transform.DestroyChildren();

            GameCharacter character = GameManager.Instance.CharacterManager.GetCharacter( characterId );

            this.characterPrefab = Instantiate( character.CharacterDefinition.characterPrefab );
            this.characterPrefab.transform.SetParent( this.characterHolder.transform, false );
            this.characterPrefab.transform.localScale = new Vector3( 5.1f, 5.1f, 5.1f );
            // Position and rotation come from a SelectionParameters component on the new model,
            // while the scale is the same for every character.
            this.characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            this.characterPrefab.transform.localRotation = Quaternion.Euler( characterPrefab.GetComponent<SelectionParameters>().rotation );

            SkinnedMeshRenderer meshRenderer = this.characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();

            if ( meshRenderer != null )
            {
                // Renderer.materials hands back per-renderer material instances, so these shader
                // and property changes affect only this preview, not the prefab's shared
                // materials.
                foreach ( Material material in meshRenderer.materials )
                {
                    material.shader = Shader.Find( "Hidden/Toony Colors Pro 2/Variants/Mobile Outline" );
                    material.SetFloat( "_Outline", 600f );
                    material.SetFloat( "_RampThreshold", 0.3f );
                    material.SetFloat( "_RampSmooth", 1f );
                }
            }
        }
    }

    public void BackButtonAction()
    {
        if ( this.characterHolder != null )
        {
            this.characterHolder.transform.DestroyChildren();
        }

        this.OnBackButtonPress();
    }

    public void ContinueButtonAction()
    {
        // After OnShow, LinkedCharacter is null until a button is pressed; until then the press
        // is ignored.
        if ( this.selectedCharacterDisplay.LinkedCharacter == null ) return;

        if ( this.characterHolder != null )
        {
            this.characterHolder.transform.DestroyChildren();
        }

        this.showLoadedCharacter = false;

        this.OnContinueButtonPress( this.selectedCharacterDisplay.LinkedCharacter.Identifier );
    }
}
