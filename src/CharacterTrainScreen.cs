using UnityEngine;
using System;
using TMPro;
using Extensions.UnityEngine;

/// <summary>
/// Class for picking the character that will be trained
/// </summary>
public class CharacterTrainScreen : BaseScreen
{
    /// <summary>
    /// Prefab that defines the button for character selection
    /// </summary>
    [SerializeField] private CharacterButton characterSelectionButtonPrefab;
    /// <summary>
    /// Reference to the object that will be containing the character selection buttons
    /// </summary>
    [SerializeField] private Transform characterSelectionButtonHolder;
    /// <summary>
    /// Reference to the text that will be updated with the selected character's name
    /// </summary>
    [SerializeField] private TextMeshProUGUI selectedCharacterNameText;
    /// <summary>
    /// Reference to the slot where the selected character's UI is displayed
    /// </summary>
    [SerializeField] private CharacterButton selectedCharacterDisplay;

    /// <summary>
    /// Holder of the visual representation
    /// </summary>
    private Transform characterHolder;
    /// <summary>
    /// Reference to the prefab of the character that has been instantiated
    /// </summary>
    private GameObject characterPrefab;

    /// <summary>
    /// Back button handler
    /// </summary>
    public event Action OnBackButtonPress = delegate { };
    /// <summary>
    /// Train button handler
    /// </summary>
    public event Action<int> OnTrainButtonPress = delegate { };

    /// <inheritdoc/>
    protected override void Awake()
    {
        // CharacterButton.OnPointerUp is static, so a press on any CharacterButton in the scene
        // reaches this handler, including buttons created by other screens.
        base.Awake();
        CharacterButton.OnPointerUp += ShowSelectedCharacterInfo;
        // Downloads finish asynchronously; the handler ignores results that arrive while this
        // screen is not shown.
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }

    /// <inheritdoc/>
    public override void OnHide()
    {
        base.OnHide();
        if (characterHolder != null)
        {
            // Removes the 3D model spawned for the selection so it does not remain visible on the
            // next screen.
            characterHolder.transform.DestroyChildren();
        }
    }

    /// <summary>
    /// Cleanup when the character select screen is destroyed
    /// </summary>
    void OnDestroy()
    {
        // The static event would otherwise keep a reference to this destroyed screen and keep
        // invoking it.
        CharacterButton.OnPointerUp -= ShowSelectedCharacterInfo;
        // The GameManager may already be destroyed during scene teardown, so it is checked before
        // unsubscribing.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
        }
    }

    /// <summary>
    /// Prepares the starting character screen
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        selectedCharacterNameText.text = Localization.GetString("MainMenu.Label.PickACharacter");
        selectedCharacterDisplay.CharacterSprite = null;
        // Fully transparent white hides the empty slot until a character is picked.
        selectedCharacterDisplay.CharacterColor = Color.white.WithAlpha(0f);
        // TrainButtonAction reads this link and ignores the press until a character is picked.
        selectedCharacterDisplay.LinkedCharacter = null;
        CreateCharacterButtons();
    }

    /// <summary>
    /// Creates the selection buttons to select each character
    /// </summary>
    private void CreateCharacterButtons()
    {
        characterSelectionButtonHolder.DestroyChildren();
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            // Only unlocked characters can be picked for training.
            if (!Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier)) continue;
            CharacterButton instance = Instantiate(characterSelectionButtonPrefab);
            instance.LinkedCharacter = character;
            instance.SetLevel(character.Level);
            instance.CharacterSprite = character.Portrait;
            // The false argument keeps the local layout of the prefab instead of preserving its
            // world position.
            instance.transform.SetParent(characterSelectionButtonHolder, false);
        }
        // Orders buttons by ascending Identifier, e.g. ids 7, 2, 5 become 2, 5, 7; subtraction is
        // fine while ids stay small.
        characterSelectionButtonHolder.SortChildren<CharacterButton>((b1, b2) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier);
    }

    /// <summary>
    /// Handles what happens when a character button is pressed
    /// </summary>
    private void ShowSelectedCharacterInfo(GameCharacter character)
    {
        selectedCharacterNameText.text = character.Name;
        selectedCharacterDisplay.LinkedCharacter = character;
        selectedCharacterDisplay.CharacterSprite = character.Portrait;
        selectedCharacterDisplay.SetLevel(character.Level);
        int id = character.Identifier;
        CharacterManager characterManager = Singleton<GameManager>.Instance.CharacterManager;
        // A downloaded character is displayed at once; otherwise the display waits for
        // OnCharacterDefinitionDownloadSuccess to call OnFullCharacterRetrieved.
        if (characterManager.IsCharacterDownloaded(id))
        {
            OnFullCharacterRetrieved(id);
        }
        else
        {
            characterManager.RetrieveFullCharacter(id);
        }
    }

    /// <summary>
    /// Handles when the character asset has been retrieved and instantiates the graphics, if possible
    /// </summary>
    private void OnFullCharacterRetrieved(int characterId)
    {
        // Another screen may have started the download, or another character was picked since, so
        // a result is ignored unless this screen is showing it for the selected character.
        if (!Shown || selectedCharacterDisplay.LinkedCharacter == null || selectedCharacterDisplay.LinkedCharacter.Identifier != characterId)
        {
            return;
        }
        // The model holder is the scene object tagged Respawn; FindGameObjectWithTag returns null
        // when none exists, and .transform then throws before the null check below.
        characterHolder = GameObject.FindGameObjectWithTag("Respawn").transform;
        if (characterHolder != null)
        {
            // Only one model is shown at a time, so the previous one is cleared first.
            characterHolder.DestroyChildren();
            GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId);
            characterPrefab = Instantiate(character.CharacterDefinition.characterPrefab);
            characterPrefab.transform.SetParent(characterHolder, false);
            // Uniform scale of 5.1 so the model fills the selection area; position and rotation
            // come from the prefab's SelectionParameters.
            characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
            characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);

            SkinnedMeshRenderer meshes = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            if (meshes != null)
            {
                // Renderer.materials returns per-renderer instances, so these shader changes do
                // not alter the shared assets.
                foreach (Material mat in meshes.materials)
                {
                    // Only the first SkinnedMeshRenderer found is restyled with the outline toon
                    // shader.
                    mat.shader = Shader.Find("Hidden/Toony Colors Pro 2/Variants/Mobile Outline");
                    mat.SetFloat("_Outline", 600);
                    mat.SetFloat("_RampThreshold", 0.3f);
                    mat.SetFloat("_RampSmooth", 1f);
                }
            }
        }
    }

    /// <summary>
    /// Handles what happens when the back button is pressed
    /// </summary>
    public void BackButtonAction()
    {
        if (characterHolder != null)
        {
            characterHolder.transform.DestroyChildren();
        }
        OnBackButtonPress();
    }

    /// <summary>
    /// Handles what happens when the train button is pressed
    /// </summary>
    public void TrainButtonAction()
    {
        if (selectedCharacterDisplay.LinkedCharacter == null)
        {
            return;
        }
        if (characterHolder != null)
        {
            // The model is cleared before the event so the next screen starts without it.
            characterHolder.transform.DestroyChildren();
        }
        OnTrainButtonPress(selectedCharacterDisplay.LinkedCharacter.Identifier);
    }
}
