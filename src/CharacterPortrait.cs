using UnityEngine;
using UnityEngine.UI;
using Extensions.UnityEngine;
using Extensions.System;

/// <summary>
/// Provides structure and functionality for showing characters in game.
/// </summary>
public class CharacterPortrait : MonoBehaviour {
	
	/// <summary>
	/// Background image of the portrait.
	/// </summary>
	[SerializeField]
	private Image backgroundImage;

	/// <summary>
	/// Character image of the portrait.
	/// </summary>
	[SerializeField]
	private Image characterImage;
	
	/// <summary>
	/// <see cref="GameObject"/> reference holding the health bar.
	/// </summary>
	[SerializeField]
	private GameObject healthBar;

	/// <summary>
	/// The fill image of the health bar.
	/// </summary>
	[SerializeField]
	private RectTransform healthBarFill;

	/// <summary>
	/// An <see cref="Image"/> reference showing a "cross" image.
	/// </summary>
	[SerializeField]
	private Image crossOutImage;

	/// <summary>
	/// Flag whether this portrait is currently crossed out.
	/// </summary>
	private bool crossedOut;

	/// <summary>
	/// Flag whether the health bar is visible.
	/// </summary>
	[SerializeField]
	private bool healthBarVisible = true;



	/// <summary>
	/// The character sprite.
	/// </summary>
	/// <value>The character sprite.</value>
	public Sprite CharacterSprite {
		get {
			return characterImage.sprite;
		}
		set {
			characterImage.sprite = value;
			// Color is reset to white, with alpha 0 for a null sprite so nothing is drawn.
			characterImage.color = Color.white.WithAlpha(value == null ? 0f : 1f);
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CharacterPortrait"/> is crossed out.
	/// </summary>
	/// <value><c>true</c> if crossed out; otherwise, <c>false</c>.</value>
	public bool CrossedOut {
		get {
			return crossedOut;
		}
		set {
			crossedOut = value;

			// Every change re-applies saturation and visibility through Redraw.
			Redraw();
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether the HP bar of this <see cref="CharacterPortrait"/> is active.
	/// </summary>
	/// <value><c>true</c> if HP bar active; otherwise, <c>false</c>.</value>
	public bool HealthBarActive {
		get {
			return healthBarVisible;
		}
		set {
			healthBarVisible = value;

			// The bar is only shown while the portrait is also not crossed out.
			Redraw();
		}
	}

	/// <summary>
	/// Gets or sets the ratio of this <see cref="CharacterPortrait"/>'s HP bar, in range [0.0, 1.0].
	/// </summary>
	/// <value>The ratio of HP <see cref="Image"/> fill.</value>
	public float HealthRatio {
		get {
			// The ratio is read back from the fill's right anchor, so it reflects the clamped
			// value.
			return healthBarFill.anchorMax.x;
		}
		set {
			// Values outside 0..1 are clamped; the fill is anchored at the left and its right
			// anchor is the ratio.
			healthBarFill.SetAnchorX(0f, value.ClampToUnit());
		}
	}

	/// <summary>
	/// Holds a reference to the character this <see cref="CharacterPortrait"/> is showing.
	/// </summary>
	/// <value>The linked character.</value>
	public GameCharacter LinkedCharacter { set; get; }



	private void Awake() {
		// Each portrait copies its materials so setting _Saturation here does not grey out every
		// image sharing the same material.
		backgroundImage.material = new Material(backgroundImage.material);
		characterImage.material = new Material(characterImage.material);

		Redraw();
	}

	private void OnDestroy() {
		// The copies made in Awake belong to this portrait alone, so they go with it.
		Destroy(backgroundImage.material);
		Destroy(characterImage.material);
	}

	/// <summary>
	/// Redraws the character by the <see cref="crossedOut"/> flag provided (saturation shading).
	/// </summary>
	private void Redraw() {
		// Saturation 0 renders the images greyscale for a crossed-out portrait.
		backgroundImage.material.SetFloat("_Saturation", crossedOut ? 0f : 1f);
		characterImage.material.SetFloat("_Saturation", crossedOut ? 0f : 1f);

		crossOutImage.gameObject.SetActive(crossedOut);
		// Crossing out hides the health bar regardless of healthBarVisible, which is kept for when
		// the cross is removed.
		healthBar.SetActive( crossedOut ? false : healthBarVisible );
	}


}
