// Builds the "TestingSelection" scene (started on its own: `dotnet run --project player TestingSelection`): the
// TestingSelectionScreen with its mode screen (Normal, Host, Join), its character screen (a CharacterButton a character,
// the two portraits) and its stage screen (a button a stage), which ends in the fight scene by build index 2. It also
// makes the debug overlays (FPSManager, LogManager) and holds GymChecker's label.
using System.Collections.Generic;
using Player.Prefabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static class TestingSelectionScene
    {
        public const string Name = "TestingSelection";

        public static void Register() => Engine.RegisterScene(Name, Build);

        public static void Build()
        {
            GameObject canvas = B.Object("Canvas");
            B.Add<Canvas>(canvas);

            CanvasGroup online = Panel(canvas, "ModeSelection", true);
            Toggle onlineActive = B.Child<Toggle>(canvas, "OnlineActive");

            CanvasGroup characters = Panel(canvas, "CharacterSelection", false);
            GameObject holder = B.Object("Characters", characters.gameObject);
            GameObject playerOneLabel = Label(characters.gameObject, "PlayerOneLabel", "Player 1");
            CharacterPortrait playerOne = B.Child<CharacterPortrait>(characters.gameObject, "PlayerOne");
            GameObject playerTwoLabel = Label(characters.gameObject, "PlayerTwoLabel", "Player 2");
            CharacterPortrait playerTwo = B.Child<CharacterPortrait>(characters.gameObject, "PlayerTwo");

            CanvasGroup stages = Panel(canvas, "StageSelection", false);
            List<Button> stageButtons = new List<Button>();
            foreach (GameStage stage in Resources.Load<StageSet>("StageSet").Stages)
                stageButtons.Add(LabelledButton(stages.gameObject, "Stage" + stageButtons.Count, stage.Name));

            TestingSelectionScreen screen = B.Add<TestingSelectionScreen>(B.Object("TestingSelectionScreen", canvas),
                ("characterSelectionScreen", characters), ("stageSelectionScreen", stages), ("onlineScreen", online),
                ("selectionButtonHolder", holder.transform),
                ("selectionButtonPrefab", MainMenuWidgets.Load<CharacterButton>(MainMenuWidgets.CharacterButtonPath)),
                ("playerOneLabel", playerOneLabel), ("playerOne", playerOne),
                ("playerTwoLabel", playerTwoLabel), ("playerTwo", playerTwo),
                ("stageButtons", stageButtons), ("onlineActive", onlineActive));

            LabelledButton(online.gameObject, "Normal", "Normal").onClick.AddListener(screen.NormalButton);
            LabelledButton(online.gameObject, "Host", "Host").onClick.AddListener(screen.HostOnlineButton);
            LabelledButton(online.gameObject, "Join", "Join").onClick.AddListener(screen.JoinOnlineButton);
            for (int i = 0; i < stageButtons.Count; i++)
            {
                int index = i;
                stageButtons[i].onClick.AddListener(() => screen.StageButtonPressed(index));
            }

            // GymChecker's label: the stored end of the current training.
            B.Add<GymChecker>(Label(canvas, "GymChecker", "").gameObject);
            B.FillPlaceholders(canvas);

            // The debug overlays come from their prefabs, kept across scenes as their attributes say.
            _ = Singleton<FPSManager>.Instance;
            _ = Singleton<LogManager>.Instance;
        }

        private static CanvasGroup Panel(GameObject canvas, string name, bool shown)
        {
            CanvasGroup group = B.Child<CanvasGroup>(canvas, name);
            group.gameObject.SetActive(shown);
            return group;
        }

        private static Button LabelledButton(GameObject parent, string name, string text)
        {
            Button button = B.Child<Button>(parent, name);
            Label(button.gameObject, name, text);
            return button;
        }

        private static GameObject Label(GameObject parent, string name, string text)
        {
            GameObject go = B.Object(name, parent);
            if (text.Length > 0) B.Add<TextMeshProUGUI>(go, ("m_text", text));
            else B.Add<Text>(go);
            return go;
        }
    }
}
