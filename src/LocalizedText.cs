/*
 * Fills the sibling TextMeshProUGUI with the localized string for originalKey and rewrites it
 * whenever the language changes. Awake subscribes to the static Localization.OnLanguageChanged
 * event and shows the current language at once. OnDestroy unsubscribes, and SetKey swaps the key
 * and refreshes. When unescape is set, UnescapeBasic runs on every lookup result.
 */
using Extensions.System;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private string originalKey;
    [SerializeField]
    private bool unescape;

    private void Awake()
    {
        TextMeshProUGUI tmProUGUI = GetComponent<TextMeshProUGUI>();

        // The event is static, so the matching removal in OnDestroy is what stops it calling into
        // a destroyed component.
        Localization.OnLanguageChanged += UpdateText;
        tmProUGUI.text = Localization.GetString(Localization.CurrentLanguage, originalKey);

        if (unescape)
        {
            tmProUGUI.text = tmProUGUI.text.UnescapeBasic();
        }
    }
    private void OnDestroy()
    {
        Localization.OnLanguageChanged -= UpdateText;
    }

    private void UpdateText(string languageCode)
    {
        TextMeshProUGUI tmProUGUI = GetComponent<TextMeshProUGUI>();
        // Uses the language code passed by the event, not Localization.CurrentLanguage.
        tmProUGUI.text = Localization.GetString(languageCode, originalKey);

        if (unescape)
        {
            tmProUGUI.text = tmProUGUI.text.UnescapeBasic();
        }
    }

    /// <summary>
    /// Stores the key and shows its text in the current language.
    /// </summary>
    public void SetKey(string key)
    {
        originalKey = key;
        UpdateText(Localization.CurrentLanguage);
    }
}
