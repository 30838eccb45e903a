// Small makers shared by the scene and popup builders: screens, labels, texts and buttons wired to their handlers.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player.Scenes.MainMenu
{
    internal static class Ui
    {
        /// <summary>A screen object (its CanvasGroup comes with the BaseScreen) with the Animator holding "Shown".</summary>
        public static T Screen<T>(GameObject parent, string name, params (string field, object value)[] fields) where T : Component
        {
            GameObject go = B.Object(name, parent);
            B.Add<Animator>(go);
            return B.Add<T>(go, fields);
        }

        /// <summary>A text whose key is looked up in the current language and again on each language change.</summary>
        public static TextMeshProUGUI Label(GameObject parent, string name, string key)
        {
            TextMeshProUGUI text = B.Child<TextMeshProUGUI>(parent, name);
            B.Add<LocalizedText>(text.gameObject, ("originalKey", key));
            return text;
        }

        public static TextMeshProUGUI Text(GameObject parent, string name, string text = "") =>
            B.Child<TextMeshProUGUI>(parent, name, ("m_text", text));

        /// <summary>A button calling the handler on a tap, with a localized label when a key is given.</summary>
        public static Button Button(GameObject parent, string name, UnityAction onClick, string key = null)
        {
            Button button = B.Child<Button>(parent, name);
            if (onClick != null) button.onClick.AddListener(onClick);
            if (key != null)
            {
                B.Add<TextMeshProUGUI>(button.gameObject);
                B.Add<LocalizedText>(button.gameObject, ("originalKey", key));
            }
            return button;
        }

        public static AudioClip Clip(string name) => new AudioClip { name = name };
    }
}
