/*
 * Shows a character portrait with a row of stars, a background colour for the toggled state and a
 * pulsing scale, and reports presses through one shared callback. Awake gathers the Image
 * components found on starHolder's children into starImages, which SetLevel then marks in child
 * order. Awake also starts a coroutine that runs for the life of the component and scales the
 * button whenever IsToggled is set. CallEvent passes LinkedCharacter to OnPointerUp only while
 * IsResponsive is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Extensions.UnityEngine;
using Extensions.System.Colections;

public class CharacterButton : MonoBehaviour {

	/// <summary>
	/// This is a static field, so every CharacterButton sends to the same handlers; the empty
	/// starting lambda lets CallEvent invoke it with no null check.
	/// </summary>
	public static Action<GameCharacter> OnPointerUp = a => {};

	[Header("Character image reference")]
	[SerializeField] private Image characterImage;

	[Header("Star management")]
	[SerializeField] private Sprite obtainedStar;
	[SerializeField] private Sprite unobtainedStar;
	[SerializeField] private Transform starHolder;

	[Header("Button state management")]
	[SerializeField] private Image backgroundImage;
	[SerializeField] private Image linesImage;
	[SerializeField] private Image borderImage;

	/// <summary>
	/// IsToggled reads index 0 when off and index 1 when on, so this needs at least two entries.
	/// </summary>
	[SerializeField] private Color[] backgroundColors;
	[SerializeField] private Color[] borderColors;

	private System.Collections.Generic.List<Image> starImages = new System.Collections.Generic.List<Image>();


	private bool isToggled;
	private bool isResponsive = true;



	public Sprite CharacterSprite {
		get {
			return characterImage.sprite;
		}
		set {
			characterImage.sprite = value;
			// A null sprite sets alpha to 0, which hides the empty image but keeps its RGB tint.
			characterImage.color = characterImage.color.WithAlpha(value == null ? 0f : 1f);
		}
	}

	public Color CharacterColor {
		get {
			return characterImage.color;
		}
		set {
			characterImage.color = value;
		}
	}

	public bool IsResponsive {
		get {
			return isResponsive;
		}
		set {
			isResponsive = value;
		}
	}

	public bool IsToggled {
		get {
			return isToggled;
		}
		set {
			isToggled = value;
			backgroundImage.color = backgroundColors[value ? 1 : 0];
		}
	}

	public GameCharacter LinkedCharacter { get; set; }

	public RectTransform Rect {
		get {
			return GetComponent<RectTransform>();
		}
	}



	private void Awake() {
		foreach (Transform starTransform in starHolder) {
			starImages.AddIfNotNull(starTransform.GetComponent<Image>());
		}

		StartCoroutine( StartPlayingButtonAnimation() );
	}


	public void SetLevel(int level) {
		for (int i = 0; i < starImages.Count; i++) {
			// With three stars and level 2, stars 0 and 1 get the white obtained sprite and star 2
			// the grey unobtained one; a level of 0 or less marks none.
			starImages[i].sprite = i < level ? obtainedStar : unobtainedStar;
			starImages[i].color = i < level ? Color.white : new Color(0.75f, 0.75f, 0.75f);
		}
	}

	public void CallEvent() {
		if (isResponsive) {
			OnPointerUp(LinkedCharacter);
		}
	}

	public IEnumerator StartPlayingButtonAnimation() {
		while (true) {

			if (isToggled) {
				// The scale swings between 0.98 and 1.06, which is 1.02 ± 0.04.
				transform.localScale = Vector3.one * (1.02f + Mathf.Sin(Time.timeSinceLevelLoad * 8f) * 0.04f);
			} else {
				transform.localScale = Vector3.one;
			}

			yield return null;
		}
	}

}
