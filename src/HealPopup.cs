using UnityEngine;

/// <summary>
/// Provides structure and basic functionality for "heal character" popup.
/// </summary>
public class HealPopup : Popup {

	/// <summary>
	/// Gets or sets the character data.
	/// </summary>
	/// <value>The character data.</value>
	public GameCharacter CharacterData {
		get {
			return characterData;
		}
		// Setting data also updates the portrait when the button is assigned; a null value throws
		// here.
		set {
			characterData = value;

			if (characterImage != null) {
				characterImage.CharacterSprite = value.Portrait;
			}
		}
	}

	/// <summary>
	/// Character button image reference.
	/// </summary>
	[SerializeField]
	private CharacterButton characterImage;
	
	/// <summary>
	/// The character information.
	/// </summary>
	private GameCharacter characterData;
	

}
