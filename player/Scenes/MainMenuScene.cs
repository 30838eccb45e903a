// Builds the "MainMenu" scene: ScreenManager with the menu's screens in the order the code relies on (the upper bar hides on
// index 0, the splash; MainMenuBackButton shows on indices 3 and 4, the two story screens), the upper bar, the back button,
// MainMenuSceneManager with its clips, the 3D preview holders and the cheats panel.
using Player.Scenes.MainMenu;
using UnityEngine;

namespace Player.Scenes
{
    public static class MainMenuScene
    {
        public const string Name = "MainMenu";

        public static void Register() => Engine.RegisterScene(Name, Build);

        public static void Build()
        {
            // Where the selection screens put the 3D model of the picked character, and the team's three.
            new GameObject("CharacterHolder") { tag = "Respawn" };
            GameObject team = new GameObject("TeamTransformHolders") { tag = "TeamTransformHolders" };
            for (int i = 1; i <= 3; i++) new GameObject("TeamMember" + i).transform.SetParent(team.transform, false);

            GameObject canvas = B.Object("Canvas");
            B.Add<Canvas>(canvas);
            BaseScreen[] screens =
            {
                MenuScreens.Splash(canvas),
                MenuScreens.Main(canvas),
                MenuScreens.Versus(canvas),
                StoryScreens.ChapterSelection(canvas),
                StoryScreens.ChapterProgress(canvas),
                PickScreens.Collection(canvas),
                MenuScreens.Gym(canvas),
                PickScreens.CharacterTrain(canvas),
                StoryScreens.Victory(canvas),
                PickScreens.CharacterPick(canvas),
                PickScreens.TeamPick(canvas),
                PickScreens.StagePick(canvas),
                ShopScreenBuilder.Shop(canvas),
            };
            UpperBarDecoration upperBar = Overlays.UpperBar(canvas);
            Overlays.BackButton(canvas);
            Overlays.CheatsPanel(canvas);

            B.Add<ScreenManager>(B.Object("ScreenManager"), ("screens", screens), ("decorations", new BaseDecoration[] { upperBar }));
            B.Add<MainMenuSceneManager>(B.Object("MainMenuSceneManager"),
                ("uiBeep", Ui.Clip("uiBeep")), ("uiContinue", Ui.Clip("uiContinue")),
                ("uiBack", Ui.Clip("uiBack")), ("menuMusic", Ui.Clip("menuMusic")));
            B.FillPlaceholders(canvas);
        }
    }
}
