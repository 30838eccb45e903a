using UnityEngine;
using TMPro;

/// <summary>
/// Provides structure and functionality for showing a popup when a character has leeveled up.
/// </summary>
public class LevelUpPopup : Popup {

	/// <summary>
	/// Reference to the character portrait.
	/// </summary>
	[SerializeField]
	private CharacterButton characterButton;
	
	/// <summary>
	/// Reference to the text reference showing the level string.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI levelText;


	/// <summary>
	/// Passes through to the character button, which hides itself on a null sprite.
	/// </summary>
	public Sprite CharacterPortrait {
		get {
			return characterButton.CharacterSprite;
		}
		set {
			characterButton.CharacterSprite = value;
		}
	}

	public string LevelText {
		get {
			return levelText.text;
		}
		set {
			levelText.text = value;
		}
	}

	/// <summary>
	/// Write-only; fills that many stars on the button.
	/// </summary>
	public int LevelDisplay {
		set {
			characterButton.SetLevel(value);
		}
	}

}
