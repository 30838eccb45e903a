// Builds the persistent "PopupManager" prefab: its canvas and one prefab "Popups/<TypeName>" for every popup type of the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Player.Scenes.MainMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Prefabs
{
    public static class PopupManagerPrefab
    {
        public const string Name = "PopupManager";

        /// <summary>Every concrete Popup subclass of the game, by name (ShowPopup&lt;T&gt; takes the first prefab carrying a T).</summary>
        public static readonly Type[] PopupTypes = typeof(Popup).Assembly.GetTypes()
            .Where(t => typeof(Popup).IsAssignableFrom(t) && t != typeof(Popup) && !t.IsAbstract)
            .OrderBy(t => t.Name, StringComparer.Ordinal).ToArray();

        public static string Path(Type popupType) => "Popups/" + popupType.Name;

        public static void Register()
        {
            Engine.RegisterPrefab(Name, Build);
            Engine.RegisterPrefab(Path(typeof(IdentityModePopup)), IdentityMode);
            Engine.RegisterPrefab(Path(typeof(SettingsPopup)), Settings);
            Engine.RegisterPrefab(Path(typeof(OnlineModePopup)), () => Labelled(typeof(OnlineModePopup), "Popup.OnlineMode",
                "CreateGameButton", "JoinToGameButton"));
            Engine.RegisterPrefab(Path(typeof(TrainingOccupiedPopup)), () => Labelled(typeof(TrainingOccupiedPopup), "Popup.TrainingOccupied"));
        }

        /// <summary>A generic popup prefab for each popup type whose "Popups/&lt;TypeName&gt;" no other builder registered.</summary>
        public static void RegisterFallbacks()
        {
            foreach (Type type in PopupTypes)
                if (Resources.Load<GameObject>(Path(type)) == null)
                    Engine.RegisterPrefab(Path(type), () => Generic(type));
        }

        public static GameObject Build()
        {
            GameObject root = B.Object(Name);
            GameObject canvas = B.Object("Canvas", root);
            B.Add<PopupManager>(root,
                ("childCanvas", B.Add<Canvas>(canvas)),
                ("popupWindowPrefabs", PopupTypes.Select(t => Resources.Load<GameObject>(Path(t)))
                    .Where(go => go != null).Select(go => go.GetComponent<Popup>()).ToList()));
            return root;
        }

        /// <summary>The save-mode choice of the first start: a title and a labelled button for each mode.</summary>
        private static GameObject IdentityMode()
        {
            GameObject go = Generic(typeof(IdentityModePopup));
            Ui.Label(go, "Title", "Popup.IdentityMode.Title");
            foreach (string mode in new[] { "LocalMode", "CloudMode" })
                Ui.Label(go.transform.Find(mode + "Button").gameObject, "Label", "Popup.IdentityMode." + mode);
            return go;
        }

        /// <summary>A generic popup titled "&lt;keys&gt;.Title", each named button labelled "&lt;keys&gt;.&lt;button name&gt;".</summary>
        private static GameObject Labelled(Type type, string keys, params string[] buttons)
        {
            GameObject go = Generic(type);
            Ui.Label(go, "Title", keys + ".Title");
            foreach (string button in buttons)
                Ui.Label(go.transform.Find(button).gameObject, "Label", keys + "." + button);
            return go;
        }

        /// <summary>The settings: music and sound toggles, the language, account and cheats-panel buttons, wired to their handlers.</summary>
        private static GameObject Settings()
        {
            GameObject root = Root<SettingsPopup>(out SettingsPopup popup, "Popup.Settings.Title");
            Button connect = Tap(root, "ConnectButton", popup, nameof(SettingsPopup.Connect), "Popup.Settings.NoConnected");
            Tap(root, "LanguageButton", popup, nameof(SettingsPopup.SwitchLanguage), "Popup.Settings.Language");
            Tap(root, "CheatsButton", popup, nameof(SettingsPopup.SearchAndOpenCheatsPanel));
            B.Set(popup,
                ("musicToggle", Switch(root, "MusicToggle", popup, nameof(SettingsPopup.MusicSwitch), "Popup.Settings.Music")),
                ("soundToggle", Switch(root, "SoundToggle", popup, nameof(SettingsPopup.SoundSwitch), "Popup.Settings.Sound")),
                ("buttonConnect", connect),
                ("buttonConnectText", connect.GetComponent<LocalizedText>()));
            return Done(root);
        }

        private static Toggle Switch(GameObject parent, string name, Component target, string method, string key)
        {
            Toggle toggle = B.Child<Toggle>(parent, name);
            B.Add<TMPro.TextMeshProUGUI>(toggle.gameObject);
            B.Add<LocalizedText>(toggle.gameObject, ("originalKey", key));
            B.Add<PrefabButtonCall>(toggle.gameObject, ("target", target), ("method", method));
            return toggle;
        }

        /// <summary>
        /// A popup object: CanvasGroup, the Animator whose "Shown" it drives, the popup component, one button per public
        /// "...ButtonAction" handler of its type (named without "Action", e.g. "LocalModeButton"), menu character tiles for
        /// its CharacterButton fields, and blank placeholders for the rest. A popup with such handlers gets no accept/close
        /// buttons (its own buttons decide), but InsufficientEnergyPopup, whose accept leads to the shop.
        /// </summary>
        public static GameObject Generic(Type type)
        {
            GameObject go = B.Object(type.Name);
            Animator animator = go.AddComponent<Animator>();
            Popup popup = (Popup)go.AddComponent(type);
            B.Set(popup, ("popupPanelAnimator", animator));
            MethodInfo[] handlers = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => m.Name.EndsWith("ButtonAction") && m.ReturnType == typeof(void) && m.GetParameters().Length == 0).ToArray();
            foreach (MethodInfo handler in handlers)
                Tap(go, handler.Name.Substring(0, handler.Name.Length - "Action".Length), popup, handler.Name);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (field.FieldType == typeof(CharacterButton) && (CharacterButton)field.GetValue(popup) == null)
                    field.SetValue(popup, MainMenuWidgets.CharacterButton(field.Name, go));
            B.FillPlaceholders(go);
            if (handlers.Length > 0 && type != typeof(InsufficientEnergyPopup))
                foreach (string field in new[] { "acceptButton", "closeButton" })
                {
                    FieldInfo info = typeof(Popup).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                    UnityEngine.Object.DestroyImmediate(((Button)info.GetValue(popup)).gameObject);
                    info.SetValue(popup, null);
                }
            return go;
        }

        /// <summary>A popup object as Generic makes it (Animator with "Shown", CanvasGroup, the component), titled when a key is given.</summary>
        public static GameObject Root<T>(out T popup, string titleKey) where T : Popup
        {
            GameObject root = B.Object(typeof(T).Name);
            popup = B.Add<T>(root, ("popupPanelAnimator", root.AddComponent<Animator>()));
            if (titleKey != null) Ui.Label(root, "Title", titleKey);
            return root;
        }

        /// <summary>A button calling the popup's public handler (with the int argument when given), kept through Instantiate; labelled when a key is given.</summary>
        public static Button Tap(GameObject parent, string name, Component target, string method, string key = null, int? argument = null)
        {
            Button button = Ui.Button(parent, name, null, key);
            B.Add<PrefabButtonCall>(button.gameObject, ("target", target), ("method", method),
                ("hasArgument", argument.HasValue), ("argument", argument ?? 0));
            return button;
        }

        /// <summary>The popup's texts and the rest: blank placeholders named by their field.</summary>
        public static GameObject Done(GameObject root)
        {
            B.FillPlaceholders(root);
            return root;
        }
    }
}
