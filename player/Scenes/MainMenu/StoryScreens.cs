// The MainMenu scene's story screens: chapter selection (a ChapterButton per chapter prefab), chapter progress and victory.
using Player.Prefabs;
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes.MainMenu
{
    internal static class StoryScreens
    {
        public static StoryChapterSelectionScreen ChapterSelection(GameObject canvas)
        {
            StoryChapterSelectionScreen screen = Ui.Screen<StoryChapterSelectionScreen>(canvas, "StoryChapterSelectionScreen");
            GameObject go = screen.gameObject;
            Ui.Label(go, "Title", "MainMenu.Title.Chapters");
            // The preview map is loaded once and given to every chapter button, as both its
            // villain and its hero preview.
            GameObject map = Resources.Load<GameObject>(MainMenuWidgets.FoesPreviewMapPath);
            // The array is sized to ChapterCount, and the loop is zero-based while the names are
            // one-based. For example, i = 0 gives the object "Chapter1" and the prefab at
            // StoryChapterPrefab.Path(1).
            ChapterButton[] buttons = new ChapterButton[GameManagerPrefab.ChapterCount];
            for (int i = 0; i < GameManagerPrefab.ChapterCount; i++)
            {
                GameObject button = B.Object("Chapter" + (i + 1), go);
                // The Button is added to the chapter object before ChapterButton.
                B.Add<Button>(button);
                buttons[i] = B.Add<ChapterButton>(button,
                    ("buttonImage", B.Child<Image>(button, "Background")),
                    ("glowImage", B.Child<Image>(button, "Glow")),
                    ("progressText", Ui.Text(button, "Chapter " + (i + 1))),
                    ("villainFoesPreviewMap", map),
                    ("heroFoesPreviewMap", map),
                    ("storyChapter", Resources.Load<GameObject>(StoryChapterPrefab.Path(i + 1)).GetComponent<StoryChapter>()));
            }
            Ui.Button(go, "ContinueButton", screen.ContinueButtonAction, "UI.Button.Continue");
            Ui.Button(go, "BackButton", screen.BackButtonAction, "UI.Button.Back");
            B.Set(screen,
                ("chapterButtons", buttons),
                ("mapPreviewHolder", B.Object("MapPreview", go).transform),
                ("uiBeep", Ui.Clip("uiBeep")));
            return screen;
        }

        public static StoryChapterProgressScreen ChapterProgress(GameObject canvas)
        {
            StoryChapterProgressScreen screen = Ui.Screen<StoryChapterProgressScreen>(canvas, "StoryChapterProgressScreen");
            GameObject go = screen.gameObject;
            B.Set(screen,
                ("teamPanel", TeamPanel(go)),
                ("mapArea", B.Object("MapArea", go).transform),
                ("storyCombatButtonPrefab", MainMenuWidgets.Load<StoryCombatButton>(MainMenuWidgets.StoryCombatButtonPath)),
                ("storyRewardButtonPrefab", MainMenuWidgets.Load<StoryRewardButton>(MainMenuWidgets.StoryRewardButtonPath)),
                ("battleButton", Ui.Button(go, "BattleButton", screen.BattleButtonAction, "MainMenu.Button.Battle")));
            Ui.Button(go, "ReturnButton", screen.ReturnButtonAction, "UI.Button.ReturnToMain");
            return screen;
        }

        public static StoryVictoryScreen Victory(GameObject canvas)
        {
            StoryVictoryScreen screen = Ui.Screen<StoryVictoryScreen>(canvas, "StoryVictoryScreen");
            Ui.Label(screen.gameObject, "Title", "MainMenu.Title.StoryVictory");
            Ui.Button(screen.gameObject, "ContinueButton", screen.ContinueAction, "UI.Button.Continue");
            return screen;
        }

        /// <summary>The panel of three team slots (with health bars on the chapter map).</summary>
        public static TeamPanel TeamPanel(GameObject parent)
        {
            GameObject go = B.Object("TeamPanel", parent);
            // The VerticalLayoutGroup stacks the panel's children from top to bottom.
            B.Add<VerticalLayoutGroup>(go);
            // The display and health bar prefabs are loaded again on each call, from their
            // MainMenuWidgets paths.
            return B.Add<TeamPanel>(go,
                ("teamCharacterDisplayPrefab", MainMenuWidgets.Load<TeamCharacterDisplay>(MainMenuWidgets.TeamCharacterDisplayPath)),
                ("teamCharacterHealthBarPrefab", MainMenuWidgets.Load<TeamCharacterHealthBar>(MainMenuWidgets.TeamCharacterHealthBarPath)));
        }
    }
}
