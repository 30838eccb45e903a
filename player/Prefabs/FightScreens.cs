// Builds the fighting engine's screen prefabs "UFE/<TypeName>" that the fight scene's GlobalInfo names: the main menu
// screen that launches the fight, the battle GUI (life and special bars, alerts, portraits, timer, names), pause,
// after-battle, connection-lost and character selection screens.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Prefabs
{
    public static class FightScreens
    {
        public static string Path(string typeName) => "UFE/" + typeName;

        public static void Register()
        {
            Engine.RegisterPrefab(Path(nameof(CustomMainMenuScreen)), Plain<CustomMainMenuScreen>);
            Engine.RegisterPrefab(Path(nameof(CustomBattleGUI)), BattleGUI);
            Engine.RegisterPrefab(Path(nameof(CustomPauseScreen)), Plain<CustomPauseScreen>);
            Engine.RegisterPrefab(Path(nameof(CustomAfterBattleScreen)), Plain<CustomAfterBattleScreen>);
            Engine.RegisterPrefab(Path(nameof(CustomConnectionLostScreen)), Plain<CustomConnectionLostScreen>);
            Engine.RegisterPrefab(Path(nameof(CustomCharacterSelectionScreen)), Plain<CustomCharacterSelectionScreen>);
        }

        /// <summary>The screen component of a prefab built above.</summary>
        public static T Load<T>() where T : Component => Resources.Load<GameObject>(Path(typeof(T).Name)).GetComponent<T>();

        private static GameObject Plain<T>() where T : Component
        {
            GameObject go = B.Object(typeof(T).Name);
            B.Add<T>(go);
            return go;
        }

        private static GameObject BattleGUI()
        {
            GameObject go = B.Object(nameof(CustomBattleGUI));
            B.Add<CustomBattleGUI>(go,
                ("player1LifeBar", Bar(go, "Player1LifeBar")),
                ("player2LifeBar", Bar(go, "Player2LifeBar")),
                ("player1SpecialBar", Bar(go, "Player1SpecialBar")),
                ("player2SpecialBar", Bar(go, "Player2SpecialBar")),
                ("mainAlert", Alert(go, "MainAlert")),
                ("player1Alert", Alert(go, "Player1Alert")),
                ("player2Alert", Alert(go, "Player2Alert")),
                ("timerText", B.Child<TextMeshProUGUI>(go, "Timer")),
                ("characterName1", B.Child<TextMeshProUGUI>(go, "Player1Name")),
                ("characterName2", B.Child<TextMeshProUGUI>(go, "Player2Name")));
            // Portraits (with their images and health bars) and tag portraits are blank placeholders; the touch
            // button adapters are replaced by the scene rig's when the game begins.
            B.FillPlaceholders(go);
            return go;
        }

        // A bar whose fill image is anchored from 0.192 to 0.992 by the fill ratio.
        private static GameplayBar Bar(GameObject parent, string name)
        {
            GameObject go = B.Object(name, parent);
            return B.Add<GameplayBar>(go, ("fill", B.Child<Image>(go, "Fill")));
        }

        // An alert: its Animator takes the "Show"/"HideImmediate" triggers, its child text shows the message.
        private static GameplayAlert Alert(GameObject parent, string name)
        {
            GameObject go = B.Object(name, parent);
            go.AddComponent<Animator>();
            B.Child<TextMeshProUGUI>(go, name + "Text");
            return B.Add<GameplayAlert>(go);
        }
    }
}
