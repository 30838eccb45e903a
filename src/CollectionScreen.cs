using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions.UnityEngine;
using Extensions.System;

/// <summary>
/// Class for any operations within the profile management screen
/// </summary>
public class CollectionScreen : BaseScreen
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
    /// Reference to the text with the number of stars the selected character has
    /// </summary>
    [SerializeField] private TextMeshProUGUI levelInfoText;
    /// <summary>
    /// Reference to the text description of a character
    /// </summary>
    [SerializeField] private TextMeshProUGUI descriptionInfoText;
    /// <summary>
    /// Reference to the unlock button
    /// </summary>
    [SerializeField] private Button unlockButton;

    /// <summary>
    /// Holder of the visual representation
    /// </summary>
    private Transform characterHolder;
    /// <summary>
    /// Reference to the prefab of the character that has been instantiated
    /// </summary>
    private GameObject characterPrefab;

    /// <summary>
    /// Last selected character, kept so a language change can rebuild its texts.
    /// </summary>
    private GameCharacter character;

    /// <summary>
    /// Identifier sent by the unlock button; -1 means nothing is selected.
    /// </summary>
    private int selectedCharacterIdentifier;

    /// <summary>
    /// Unlock button handler
    /// </summary>
    public event Action<int> OnUnlockButtonPress = delegate { };
    /// <summary>
    /// Back button handler
    /// </summary>
    public event Action OnBackButtonPress = delegate { };

    /// <inheritdoc/>
    protected override void Awake()
    {
        base.Awake();
        // CharacterButton.OnPointerUp is static, so presses on buttons created by other screens
        // also reach this handler.
        CharacterButton.OnPointerUp += OnCharacterButtonPressed;
        Localization.OnLanguageChanged += OnLanguageChanged;
        Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess += OnFullCharacterRetrieved;
    }

    /// <summary>
    /// Cleanup when the collection screen is destroyed
    /// </summary>
    void OnDestroy()
    {
        CharacterButton.OnPointerUp -= OnCharacterButtonPressed;
        Localization.OnLanguageChanged -= OnLanguageChanged;
        // The GameManager may already be destroyed during teardown, so it is checked first.
        if (Singleton<GameManager>.Instance != null)
        {
            Singleton<GameManager>.Instance.CharacterManager.OnCharacterDefinitionDownloadSuccess -= OnFullCharacterRetrieved;
        }
    }

    /// <summary>
    /// Prepares the collection screen
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        // The unlock button stays disabled until a locked character is picked.
        selectedCharacterIdentifier = -1;
        character = null;
        unlockButton.interactable = false;
        selectedCharacterNameText.text = Localization.GetString("MainMenu.Label.PickACharacter");
        descriptionInfoText.text = string.Empty;
        levelInfoText.text = string.Empty;
        CreateCharacterButtons();
    }

    /// <summary>
    /// Create the character buttons
    /// </summary>
    internal void CreateCharacterButtons()
    {
        characterSelectionButtonHolder.DestroyChildren();
        foreach (GameCharacter character in Singleton<GameManager>.Instance.CharacterManager.GetAllCharacters())
        {
            // Unlike the training screen, every character gets a button; locked ones are tinted
            // black as silhouettes.
            CharacterButton instance = Instantiate(characterSelectionButtonPrefab);
            instance.LinkedCharacter = character;
            instance.SetLevel(character.Level);
            instance.CharacterSprite = character.Portrait;
            instance.transform.SetParent(characterSelectionButtonHolder, false);
            bool isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier);
            instance.CharacterColor = isUnlocked == true ? Color.white : Color.black;
        }
        // Orders buttons by ascending Identifier, e.g. 7, 2, 5 becomes 2, 5, 7.
        characterSelectionButtonHolder.SortChildren<CharacterButton>((b1, b2) => b1.LinkedCharacter.Identifier - b2.LinkedCharacter.Identifier);
    }

    /// <summary>
    /// Language changed, refresh texts
    /// </summary>
    internal void OnLanguageChanged(string languageCode)
    {
        // Nothing is selected yet, so there are no character texts to translate again.
        if (character == null)
        {
            return;
        }
        // Re-running the selection rebuilds all localized texts and also reloads the model.
        OnCharacterButtonPressed(character);
    }

    /// <summary>
    /// Handles what happens when a character button is pressed
    /// </summary>
    internal void OnCharacterButtonPressed(GameCharacter character)
    {
        this.character = character;

        selectedCharacterIdentifier = character.Identifier;
        selectedCharacterNameText.text = character.Name;
        bool isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(character.Identifier);
        // Only locked characters can be unlocked.
        unlockButton.interactable = !isUnlocked;
        
        //Display character info
        if (isUnlocked)
        {
            levelInfoText.text = Localization.GetStringFormatted("UI.Collection.LevelText", character.Level, character.Experience, character.ExperienceToNext).UnescapeBasic();

            // The description key comes from the name in Pascal case, for instance a name "red
            // fox" would give "Profile.RedFox" if ToPascalCase joins words that way.
            string characterInfoKey = string.Format("Profile.{0}", character.Name.ToPascalCase());
            Debug.Log(characterInfoKey);
            // Characters without their own profile text fall back to the generic profile and
            // story.
            if (Localization.HasString(characterInfoKey))
            {
                descriptionInfoText.text = Localization.GetString(characterInfoKey).UnescapeBasic();
                // The story entry is expected under the same key plus ".Story".
                descriptionInfoText.text += "\n\n" + Localization.GetString(characterInfoKey + ".Story").UnescapeBasic();
            }
            else
            {
                descriptionInfoText.text = Localization.GetString("Profile.Generic").UnescapeBasic();
                descriptionInfoText.text += "\n\n" + Localization.GetString("Profile.Generic.Story").UnescapeBasic();
            }
        }
        else
        {
            levelInfoText.text = Localization.GetString("MainMenu.Label.Unobtained");
            descriptionInfoText.text = string.Empty;
        }

        //Fetch and display visual representation
        int id = character.Identifier;
        CharacterManager characterManager = Singleton<GameManager>.Instance.CharacterManager;
        // A downloaded character is displayed at once; otherwise OnFullCharacterRetrieved runs
        // when the download succeeds.
        if (characterManager.IsCharacterDownloaded(id))
        {
            OnFullCharacterRetrieved(id);
        }
        else
        {
            characterManager.RetrieveFullCharacter(id);
        }
    }

    /// <inheritdoc/>
    public override void OnHide()
    {
        base.OnHide();
        if (characterHolder != null)
        {
            characterHolder.transform.DestroyChildren();
        }
    }

    /// <summary>
    /// Handles when the character asset has been retrieved and instantiates the graphics, if possible
    /// </summary>
    private void OnFullCharacterRetrieved(int characterId)
    {
        // Downloads may complete after leaving the screen or after another pick, so results are
        // ignored unless shown and for the selected character.
        if (!Shown || characterId != selectedCharacterIdentifier)
        {
            return;
        }
        // The holder is the scene object tagged Respawn; if it is missing, .transform throws
        // before the null check.
        characterHolder = GameObject.FindGameObjectWithTag("Respawn").transform;
        if (characterHolder != null)
        {
            characterHolder.DestroyChildren();
            GameCharacter character = Singleton<GameManager>.Instance.CharacterManager.GetCharacter(characterId);
            characterPrefab = Instantiate(character.CharacterDefinition.characterPrefab);
            characterPrefab.transform.SetParent(characterHolder, false);
            characterPrefab.transform.localScale = new Vector3(5.1f, 5.1f, 5.1f);
            characterPrefab.transform.localPosition = characterPrefab.GetComponent<SelectionParameters>().position;
            characterPrefab.transform.localRotation = Quaternion.Euler(characterPrefab.GetComponent<SelectionParameters>().rotation);
            SkinnedMeshRenderer meshes = characterPrefab.GetComponentInChildren<SkinnedMeshRenderer>();
            if (meshes != null)
            {
                bool isUnlocked = Singleton<GameManager>.Instance.PersistentData.IsCharacterUnlocked(characterId);
                // Renderer.materials gives per-renderer copies, so recoloring does not affect the
                // shared assets.
                foreach (Material mat in meshes.materials)
                {
                    mat.shader = Shader.Find("Hidden/Toony Colors Pro 2/Variants/Mobile Outline");
                    mat.SetFloat("_Outline", 600);
                    mat.SetFloat("_RampThreshold", 0.3f);
                    mat.SetFloat("_RampSmooth", 1f);
                    // Locked characters replace the toon shader with a flat black color, matching
                    // their black button silhouette.
                    if (!isUnlocked)
                    {
                        mat.shader = Shader.Find("Mobile/Plain color");
                        mat.SetColor("_Color", Color.black);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles what happens when the unlock button is pressed
    /// </summary>
    public void UnlockButtonAction()
    {
        // Sends -1 if nothing is selected, although the button is disabled in that state.
        OnUnlockButtonPress(selectedCharacterIdentifier);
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
}
