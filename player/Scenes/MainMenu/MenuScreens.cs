// The MainMenu scene's splash, main, versus menu and gym screens, with their buttons wired to the screens' handlers.
using UnityEngine;

namespace Player.Scenes.MainMenu
{
    /// <summary>
    /// Each builder here makes its screen through Ui.Screen, so the screen object gets an Animator
    /// before the screen component, and returns it for MainMenuScene's screens array.
    /// </summary>
    internal static class MenuScreens
    {
        public static SplashScreen Splash(GameObject canvas)
        {
            SplashScreen screen = Ui.Screen<SplashScreen>(canvas, "SplashScreen");
            // The key makes Ui.Button add a TextMeshProUGUI and a LocalizedText holding
            // "MainMenu.Label.TapToStart" to the button's own object, so the label sits on the
            // button rather than on a child.
            Ui.Button(screen.gameObject, "TapToStart", screen.PointerUpAction, "MainMenu.Label.TapToStart");
            return screen;
        }

        public static MainScreen Main(GameObject canvas)
        {
            MainScreen screen = Ui.Screen<MainScreen>(canvas, "MainScreen");
            GameObject go = screen.gameObject;
            Ui.Button(go, "StoryButton", screen.StoryModeButtonAction, "MainMenu.Button.Story");
            Ui.Button(go, "VersusButton", screen.VersusModeButtonAction, "MainMenu.Button.Versus");
            Ui.Button(go, "TrainingButton", screen.TrainingModeButtonAction, "MainMenu.Button.Training");
            Ui.Button(go, "CollectionButton", screen.CollectionButtonAction, "MainMenu.Button.Collection");
            // The returned Button's gameObject is kept, so the daily reward button can be made
            // inactive here and handed to the screen as dailyRewardButton.
            GameObject dailyReward = Ui.Button(go, "DailyRewardButton", screen.DailyRewardButtonAction, "MainMenu.Button.DailyReward").gameObject;
            dailyReward.SetActive(false);
            // Shown by the screen's Awake for a signed-in player only.
            GameObject achievements = Ui.Button(go, "AchievementsButton", screen.ShowAchievements, "MainMenu.Button.Achievements").gameObject;
            achievements.SetActive(false);
            ChildEnabler prestige = B.Child<ChildEnabler>(go, "Prestige");
            // The loop runs i = 1 to 5 inclusive, so Prestige gets five children, Prestige1 to
            // Prestige5, each made inactive at build time.
            for (int i = 1; i <= 5; i++) B.Object("Prestige" + i, prestige.gameObject).SetActive(false);
            B.Set(screen, ("dailyRewardButton", dailyReward), ("achievementsButton", achievements), ("prestigeDisplay", prestige));
            return screen;
        }

        public static VersusMenuScreen Versus(GameObject canvas)
        {
            VersusMenuScreen screen = Ui.Screen<VersusMenuScreen>(canvas, "VersusMenuScreen");
            GameObject go = screen.gameObject;
            // Each lambda passes a literal index to VersusMenuItemClick: 0 survival, 1 arcade, 2
            // online, 3 back. Because the indices are written out rather than taken from a loop,
            // reordering these lines changes only the order the buttons are made in, not which
            // index a button sends.
            Ui.Button(go, "SurvivalButton", () => screen.VersusMenuItemClick(0), "MainMenu.Button.Survival");
            Ui.Button(go, "ArcadeButton", () => screen.VersusMenuItemClick(1), "MainMenu.Button.Arcade");
            Ui.Button(go, "OnlineButton", () => screen.VersusMenuItemClick(2), "MainMenu.Button.Online");
            Ui.Button(go, "BackButton", () => screen.VersusMenuItemClick(3), "UI.Button.Back");
            return screen;
        }

        public static GymScreen Gym(GameObject canvas)
        {
            GymScreen screen = Ui.Screen<GymScreen>(canvas, "GymScreen");
            GameObject go = screen.gameObject;
            // The indices follow the same pattern as the versus menu: 0 practice, 1 train, 2 skip
            // training, 3 back.
            Ui.Button(go, "PracticeButton", () => screen.GymMenuItemClick(0), "MainMenu.Button.Practice");
            Ui.Button(go, "TrainButton", () => screen.GymMenuItemClick(1), "MainMenu.Button.Train");
            // The skip training button's object is kept so it can be handed to the screen as
            // fastForwardButton.
            GameObject fastForward = Ui.Button(go, "FastForwardButton", () => screen.GymMenuItemClick(2), "MainMenu.Button.SkipTraining").gameObject;
            Ui.Button(go, "BackButton", () => screen.GymMenuItemClick(3), "UI.Button.Back");
            // Only shows the character in training: a tap on it does nothing.
            CharacterButton training = Prefabs.MainMenuWidgets.CharacterButton("TrainingCharacter", go);
            training.IsResponsive = false;
            // The TrainingTime text starts empty, because Ui.Text defaults its text to "".
            B.Set(screen,
                ("trainingCharacterDisplay", training),
                ("trainingCharacterTime", Ui.Text(go, "TrainingTime")),
                ("fastForwardButton", fastForward));
            return screen;
        }
    }
}
