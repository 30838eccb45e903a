/*
 * Two-button confirmation popup with settable title, caption and button labels. Each button raises
 * its own event, then OnResponse with true or false, and then closes the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class YesNoPopup : Popup
{
    // DELEGATES / EVENTS:
    public event Action OnPositiveResponse = delegate { };
    /// <summary>
    /// The empty default delegates let the buttons raise these events with no null checks when
    /// nobody has subscribed.
    /// </summary>
    public event Action OnNegativeResponse = delegate { };
    public event Action<bool> OnResponse = delegate { };

    // CONTEXT:
    public int data;

    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI caption;
    [SerializeField] private TextMeshProUGUI acceptLabel;
    [SerializeField] private TextMeshProUGUI cancelLabel;

    // PROPERTIES:
    public string TitleText { get { return this.title.text; } set { this.title.text = value; } }
    public string CaptionText { get { return this.caption.text; } set { this.caption.text = value; } }
    public string PositiveButtonText { get { return this.acceptLabel.text; } set { this.acceptLabel.text = value; } }
    public string NegativeButtonText { get { return this.cancelLabel.text; } set { this.cancelLabel.text = value; } }

    // METHODS:
    public void AcceptButtonAction()
    {
        this.OnPositiveResponse();
        this.OnResponse(true);
        // Close comes after both events, so every handler runs before the popup closes.
        Close();
    }

    public void CancelButtonAction()
    {
        this.OnNegativeResponse();
        this.OnResponse(false);
        Close();
    }
}
