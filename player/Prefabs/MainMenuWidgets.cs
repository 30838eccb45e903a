// Builds the main menu's widget prefabs (CharacterButton, TeamCharacterDisplay, TeamCharacterHealthBar, StoryCombatButton,
// StoryRewardButton, the chapters' foe preview map), loaded by the MainMenu scene builder from Resources paths of the player's own.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Prefabs
{
    public static class MainMenuWidgets
    {
        /// <summary>
        /// Each path below serves as both the registration key in Register and the argument callers
        /// give to Load.
        /// </summary>
        public const string CharacterButtonPath = "MainMenu/CharacterButton";
        public const string TeamCharacterDisplayPath = "MainMenu/TeamCharacterDisplay";
        public const string TeamCharacterHealthBarPath = "MainMenu/TeamCharacterHealthBar";
        public const string StoryCombatButtonPath = "MainMenu/StoryCombatButton";
        public const string StoryRewardButtonPath = "MainMenu/StoryRewardButton";
        public const string FoesPreviewMapPath = "MainMenu/FoesPreviewMap";

        /// <summary>
        /// Two colours assigned to both backgroundColors and borderColors of every toggled widget
        /// in this class.
        /// </summary>
        private static readonly Color[] ToggleColors = { new Color(0.2f, 0.2f, 0.3f), new Color(1f, 0.8f, 0.2f) };

        public static void Register()
        {
            // With a null parent the tile is built as a standalone root; the builder answers the
            // component, so its gameObject is what gets registered.
            Engine.RegisterPrefab(CharacterButtonPath, () => CharacterButton("CharacterButton", null).gameObject);
            Engine.RegisterPrefab(TeamCharacterDisplayPath, TeamCharacterDisplay);
            Engine.RegisterPrefab(TeamCharacterHealthBarPath, TeamCharacterHealthBar);
            Engine.RegisterPrefab(StoryCombatButtonPath, StoryCombatButton);
            Engine.RegisterPrefab(StoryRewardButtonPath, StoryRewardButton);
            // The preview map prefab is an empty named object with no components.
            Engine.RegisterPrefab(FoesPreviewMapPath, () => B.Object("FoesPreviewMap"));
        }

        /// <summary>Loads one of the templates above by its path and answers its component.</summary>
        public static T Load<T>(string path) where T : Component => Resources.Load<GameObject>(path).GetComponent<T>();

        /// <summary>A character tile: portrait, five level stars, background colours for its toggled state.</summary>
        public static CharacterButton CharacterButton(string name, GameObject parent)
        {
            // Register passes a null parent, while PopupManagerPrefab.Generic passes the popup
            // object and the CharacterButton field's name, so the tile becomes a child of that
            // popup.
            GameObject root = B.Object(name, parent);
            // Answers the CharacterButton component rather than its object; the Stars holder is
            // created while the arguments are evaluated.
            return B.Add<CharacterButton>(root,
                ("characterImage", B.Child<Image>(root, "Portrait")),
                ("starHolder", Stars(root).transform),
                ("backgroundImage", B.Child<Image>(root, "Background")),
                ("linesImage", B.Child<Image>(root, "Lines")),
                ("borderImage", B.Child<Image>(root, "Border")),
                ("backgroundColors", ToggleColors),
                ("borderColors", ToggleColors));
        }

        /// <summary>
        /// Uses the same layout and field names as CharacterButton, plus an "Arrow" child whose
        /// transform fills arrowRect.
        /// </summary>
        private static GameObject TeamCharacterDisplay()
        {
            GameObject root = B.Object("TeamCharacterDisplay");
            B.Add<TeamCharacterDisplay>(root,
                ("characterImage", B.Child<Image>(root, "Portrait")),
                ("starHolder", Stars(root).transform),
                ("backgroundImage", B.Child<Image>(root, "Background")),
                ("linesImage", B.Child<Image>(root, "Lines")),
                ("borderImage", B.Child<Image>(root, "Border")),
                ("arrowRect", B.Object("Arrow", root).transform),
                ("backgroundColors", ToggleColors),
                ("borderColors", ToggleColors));
            return root;
        }

        private static GameObject TeamCharacterHealthBar()
        {
            GameObject root = B.Object("TeamCharacterHealthBar");
            // The three text fields receive dotted key strings, in the same form as the keys
            // LocalizedText is given elsewhere, rather than finished text.
            B.Add<TeamCharacterHealthBar>(root,
                ("overlay", B.Child<Image>(root, "Overlay")),
                ("fill", B.Child<Image>(root, "Fill")),
                ("text", B.Child<TextMeshProUGUI>(root, "Health")),
                ("fullText", "TeamHealth.Full"),
                ("curableText", "TeamHealth.Curable"),
                ("emptyText", "TeamHealth.Empty"));
            return root;
        }

        private static GameObject StoryCombatButton()
        {
            GameObject root = B.Object("StoryCombatButton");
            // This one Button also fills buttonReference below.
            Button button = B.Add<Button>(root);
            GameObject crossOut = B.Object("CrossOut", root), arrow = B.Object("Arrow", root);
            // CrossOut and Arrow start inactive; note that crossOutImage and arrowImage receive
            // these GameObjects, not Image components.
            crossOut.SetActive(false);
            arrow.SetActive(false);
            StoryCombatButton node = B.Add<StoryCombatButton>(root,
                ("portraitImage", B.Child<Image>(root, "Portrait")),
                ("backgroundImage", B.Child<Image>(root, "Background")),
                ("borderImage", B.Child<Image>(root, "Border")),
                ("crossOutImage", crossOut),
                ("arrowImage", arrow),
                ("backgroundColors", ToggleColors),
                ("borderColors", ToggleColors),
                ("buttonReference", button));
            // The click is wired as component data naming the target node and
            // "StoryCombatButtonAction", the same way PopupManagerPrefab.Tap wires popup buttons.
            B.Add<PrefabButtonCall>(root, ("target", node), ("method", "StoryCombatButtonAction"));
            return root;
        }

        private static GameObject StoryRewardButton()
        {
            GameObject root = B.Object("StoryRewardButton");
            // The Button is added to root while the arguments are evaluated, then handed straight
            // into the button field.
            B.Add<StoryRewardButton>(root, ("button", B.Add<Button>(root)));
            return root;
        }

        private static GameObject Stars(GameObject parent)
        {
            GameObject holder = B.Object("Stars", parent);
            // Creates exactly five children, named Star1 to Star5, counting from 1.
            for (int i = 1; i <= 5; i++) B.Child<Image>(holder, "Star" + i);
            return holder;
        }
    }
}
