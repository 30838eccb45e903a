using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Provides structure and functionality with basic "message box" popup, providing title, caption and a single button.
/// </summary>
public class MessageBoxPopup : Popup {

	/// <summary>
	/// The title of this message box.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI title;

	/// <summary>
	/// The caption of this message box.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI caption;

	/// <summary>
	/// The button label of this message box.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI buttonLabel;



	/// <summary>
	/// Gets or sets the title text.
	/// </summary>
	/// <value>The title text.</value>
	public string TitleText {
		// Plain pass-throughs to the serialized text objects, which must be assigned.
		get {
			return title.text;
		}
		set {
			title.text = value;
		}
	}

	/// <summary>
	/// Gets or sets the caption text.
	/// </summary>
	/// <value>The caption text.</value>
	public string CaptionText {
		// Same pass-through for the caption body text.
		get {
			return caption.text;
		}
		set {
			caption.text = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the button text.
	/// </summary>
	/// <value>The button text.</value>
	public string ButtonText {
		// Same pass-through for the single button's label.
		get {
			return buttonLabel.text;
		}
		set {
			buttonLabel.text = value;
		}
	}
	
}
