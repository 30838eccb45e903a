/*
 * Shows one character's health as a bar. Setting FillRatio stores the value through ClampToUnit
 * and redraws the fill width, the gradient colours of fill and overlay, and a localized label for
 * full, partial or empty health; Awake draws the same three parts from the starting ratio of 1.
 * Pressing the bar raises the static OnPress with ReferencedCharacterIdentifier, and the listener
 * looks up the character from that.
 */
using Extensions.System;
using Extensions.UnityEngine;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Representation of the health of a character's.
/// </summary>
public class TeamCharacterHealthBar : MonoBehaviour
{
    #region Fields
    #region Color management
    [SerializeField] private Image overlay;
    [SerializeField] private Image fill;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Gradient fillColorOverRange = new Gradient();
    [SerializeField] private Gradient overlayColorOverRange = new Gradient();
    #endregion
    #region Text content
    [SerializeField] private string fullText;
    [SerializeField] private string curableText;
    [SerializeField] private string emptyText;

    private Color currentColor;
    #endregion
    /// <summary>
    /// Fill extent at ratio 0, as a fraction of the bar, so an empty bar still shows a sliver.
    /// </summary>
    [SerializeField] private float minimumFillX = 0.0696f;


    private float fillRatio = 1;
    private int referencedCharacterIdentifier;
    #endregion
    #region Properties
    /// <summary>
    /// Current amount of health of the referenced character.
    /// </summary>
    public float FillRatio
    {
        get
        {
            return fillRatio;
        }
        set
        {
            fillRatio = value.ClampToUnit();
            UpdateFillRect();
            UpdateColor();
            UpdateText();
        }
    }
    /// <summary>
    /// Identifier to get the real object. <see cref="GameManager.CharacterManager"/>
    /// </summary>
    public int ReferencedCharacterIdentifier
    {
        get
        {
            return referencedCharacterIdentifier;
        }
        set
        {
            referencedCharacterIdentifier = value;
        }
    }
    #endregion
    #region Events
    public static Action<int> OnPress = (a) => { };
    #endregion

    void Awake()
    {
        UpdateFillRect();
        UpdateColor();
        UpdateText();
    }

    #region UI uptdating calls
    private void UpdateFillRect()
    {
        // The fill extent goes linearly from minimumFillX at ratio 0 to 1 at ratio 1: with the
        // default 0.0696 and a ratio of 0.5 it is 0.5348.
        fill.rectTransform.SetAnchorX(0, Mathf.Lerp(minimumFillX, 1, fillRatio));
    }

    private void UpdateColor()
    {
        overlay.color = overlayColorOverRange.Evaluate(fillRatio);
        fill.color = fillColorOverRange.Evaluate(fillRatio);
    }

    private void UpdateText()
    {
        // Tolerance bands replace exact float checks: above 0.9999 uses fullText, below 0.0001
        // uses emptyText, and anything between, such as 0.5, uses curableText; each field is a key
        // looked up through Localization.
        text.text = fillRatio > 0.9999f ? Localization.GetString(fullText) : fillRatio < 0.0001f ? Localization.GetString(emptyText) : Localization.GetString(curableText);
    }
    #endregion
    #region Callbacks for UI events
    public void PressAction()
    {
        OnPress(referencedCharacterIdentifier);
    }
    #endregion
}
