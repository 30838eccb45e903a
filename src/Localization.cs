using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in each language, read from the CSV table in Resources ("Localization"): a
/// header row "Key,en,es,..." naming one language a column, then one row a key. A key missing
/// in a language gives the key itself.
/// </summary>
public static class Localization
{
    private const string TablePath = "Localization";

    private static string currentLanguage = "en";

    /// <summary>
    /// Texts by language code, then by key. Loaded on first use.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> table;

    /// <summary>
    /// Raised with the new language code when <see cref="CurrentLanguage"/> changes.
    /// </summary>
    public static event Action<string> OnLanguageChanged = delegate { };

    /// <summary>
    /// Gets or sets the language code ("en", "es") of the texts shown.
    /// </summary>
    public static string CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            if (currentLanguage != value)
            {
                currentLanguage = value;
                OnLanguageChanged(value);
            }
        }
    }

    /// <summary>
    /// Gets the text of a key in the current language.
    /// </summary>
    public static string GetString(string key)
    {
        return GetString(currentLanguage, key);
    }

    /// <summary>
    /// Gets the text of a key in the given language.
    /// </summary>
    public static string GetString(string language, string key)
    {
        Dictionary<string, string> texts;
        string text;

        if (key != null && Table.TryGetValue(language, out texts) && texts.TryGetValue(key, out text))
        {
            return text;
        }

        return key;
    }

    /// <summary>
    /// Gets the text of a key in the current language with the arguments put in its {0}, {1}...
    /// </summary>
    public static string GetStringFormatted(string key, params object[] args)
    {
        return string.Format(GetString(key), args);
    }

    /// <summary>
    /// Gets the text of a key in the given language with the arguments put in its {0}, {1}...
    /// </summary>
    public static string GetStringFormatted(string language, string key, params object[] args)
    {
        return string.Format(GetString(language, key), args);
    }

    /// <summary>
    /// Gets whether the key has a text in the current language.
    /// </summary>
    public static bool HasString(string key)
    {
        Dictionary<string, string> texts;

        return key != null && Table.TryGetValue(currentLanguage, out texts) && texts.ContainsKey(key);
    }

    private static Dictionary<string, Dictionary<string, string>> Table
    {
        get
        {
            if (table == null)
            {
                table = Load();
            }

            return table;
        }
    }

    private static Dictionary<string, Dictionary<string, string>> Load()
    {
        var languages = new Dictionary<string, Dictionary<string, string>>();
        TextAsset asset = Resources.Load<TextAsset>(TablePath);

        if (asset == null)
        {
            Debug.LogWarning("Localization: no table at Resources/" + TablePath);
            return languages;
        }

        CsvData csv = new CsvData(asset.text);

        if (csv.Count == 0)
        {
            return languages;
        }

        CsvRow header = csv[0];

        for (int column = 1; column < header.Count; column++)
        {
            languages[header[column].Trim()] = new Dictionary<string, string>();
        }

        for (int row = 1; row < csv.Count; row++)
        {
            CsvRow line = csv[row];
            string key = line[0].Trim();

            if (key.Length == 0)
            {
                continue;
            }

            for (int column = 1; column < header.Count && column < line.Count; column++)
            {
                languages[header[column].Trim()][key] = line[column];
            }
        }

        return languages;
    }
}
