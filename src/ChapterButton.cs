using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Provides structure and basic functionality for the chapter selction buttons in story mode.
/// Additionally to the <see cref="StoryChapterButton"/>, this one takes in chapter completion ratio for
/// completeness indicator and per-chapter maps for enemies.
/// </summary>
public class ChapterButton : MonoBehaviour {

	/// <summary>
	/// OnCLick event of the button.
	/// </summary>
	public static event Action<ChapterButton> OnChapterButtonClick = a => {};


	/// <summary>
	/// Image reference displaying the background of the button.
	/// </summary>
	[Header("Button object references")]
	[SerializeField]
	private Image buttonImage;

	/// <summary>
	/// Image reference displaying a glow when the button is active.
	/// </summary>
	[SerializeField]
	private Image glowImage;

	/// <summary>
	/// Text reference displaying the player progress.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI progressText;

	/// <summary>
	/// The main button sprite.
	/// </summary>
	[Header("Button sprite definition")]
	[SerializeField]
	private Sprite normalButtonSprite;

	/// <summary>
	/// The sprite when the button's chapter is in progress.
	/// </summary>
	[SerializeField]
	private Sprite inProgressButtonSprite;

	/// <summary>
	/// Preview map that is shown on hover for story mode.
	/// </summary>
	[SerializeField]
	private GameObject villainFoesPreviewMap;
	/// <summary>
	/// Preview map that is shown on hover for survival mode.
	/// </summary>
	[SerializeField]
	private GameObject heroFoesPreviewMap;

	/// <summary>
	/// Reference to <see cref="StoryChapter"/> object.
	/// </summary>
	[SerializeField]
	private StoryChapter storyChapter;


	/// <summary>
	/// Reference to the Button component.
	/// </summary>
	private Button button;

	/// <summary>
	/// Flag whether this button's chapter is in progress.
	/// </summary>
	private bool isInProgress;

	/// <summary>
	/// Flag whether this button is selected (based on <see cref="InputController"/>).
	/// </summary>
	private bool isSelected;

	/// <summary>
	/// A transparent color.
	/// </summary>
	private readonly Color transparentColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);


	public GameObject VillainFoesPreviewMap {
		get {
			return villainFoesPreviewMap;
		}
	}

	public GameObject HeroFoesPreviewMap {
		get {
			return heroFoesPreviewMap;
		}
	}

	public StoryChapter StoryChapter {
		get {
			return storyChapter;
		}
	}

	/// <summary>
	/// Setting this swaps the sprite and shows either the localized in-progress label or the
	/// completion percentage.
	/// </summary>
	public bool IsChapterInProgress {
		get {
			return isInProgress;
		}
		set {
			isInProgress = value;

			buttonImage.sprite = value ? inProgressButtonSprite : normalButtonSprite;
			// The completion ratio is 0..1 and shown as a whole percent, e.g. 0.456 gives "46%".
			progressText.text = value ? Localization.GetString("MainMenu.Label.InProgress") : string.Format("{0:0}%", Singleton<GameManager>.Instance.PersistentData.ChapterCompletionRatio(storyChapter.Identifier) * 100f);
		}
	}

	/// <summary>
	/// Write-only; fetches the Button lazily because it can be set before Awake has run.
	/// </summary>
	public bool IsEnabled {
		set {
			if (button == null) {
				button = GetComponent<Button>();
			}

			button.interactable = value;
		}
	}

	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			isSelected = value;
		}
	}


	/// <summary>
	/// UpdateState needs the Button fetched first, since IsEnabled writes to it.
	/// </summary>
	private void Awake() {
		button = GetComponent<Button>();
		button.onClick.AddListener(OnChapterButtonClicked);

		UpdateState();
	}

	/// <summary>
	/// While selected the glow alpha pulses between 0 and 0.75; otherwise it is fully transparent.
	/// </summary>
	private void Update() {
		if (isSelected) {
			glowImage.color = new Color(1f, 1f, 1f, Extensions.System.MathUtil.BoundedSin(0f, 0.75f, Time.timeSinceLevelLoad * 8f));
		} else {
			glowImage.color = transparentColor;
		}
	}

	/// <summary>
	/// A chapter unlocks when the chapter with the previous identifier is completed.
	/// </summary>
	public void UpdateState() {
		if (Singleton<GameManager>.Instance.PersistentData.IsChapterCompleted(storyChapter.Identifier - 1)) {
			IsEnabled = true;
		} else {
			IsEnabled = false;
		}

		// Chapter 1 has no predecessor, so it is always enabled regardless of the check above.
		if (storyChapter.Identifier == 1) {
			IsEnabled = true;
		}
	}

	/// <summary>
	/// Invokes "OnChapterButtonClick" with this button.
	/// </summary>
	private void OnChapterButtonClicked() {
		OnChapterButtonClick.Invoke(this);
	}

}
