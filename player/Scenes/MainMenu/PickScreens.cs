// The MainMenu scene's character screens: collection, training pick, character pick, team pick and stage pick.
using Player.Prefabs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player.Scenes.MainMenu
{
    /// <summary>
    /// StagePick and CharacterPick are also used by OnlineMenuScene, so a change to either of them
    /// affects both scenes.
    /// </summary>
    internal static class PickScreens
    {
        public static CollectionScreen Collection(GameObject canvas)
        {
            CollectionScreen screen = Ui.Screen<CollectionScreen>(canvas, "CollectionScreen");
            GameObject go = screen.gameObject;
            // Picker runs first, giving the collection screen the same button prefab, holder and
            // name text as the other pickers. The level, description and unlock fields are added
            // after it.
            Picker(screen);
            B.Set(screen,
                ("levelInfoText", Ui.Text(go, "Level")),
                ("descriptionInfoText", Ui.Text(go, "Description")),
                ("unlockButton", Ui.Button(go, "UnlockButton", screen.UnlockButtonAction, "MainMenu.Button.Unlock")));
            Ui.Button(go, "BackButton", screen.BackButtonAction, "UI.Button.Back");
            return screen;
        }

        public static CharacterTrainScreen CharacterTrain(GameObject canvas)
        {
            CharacterTrainScreen screen = Ui.Screen<CharacterTrainScreen>(canvas, "CharacterTrainScreen");
            // CharacterTrain and CharacterPick differ only in the forward button's name, handler
            // and key, since PickerWithDisplay builds everything else.
            PickerWithDisplay(screen, "TrainButton", screen.TrainButtonAction, "MainMenu.Button.Train", screen.BackButtonAction);
            return screen;
        }

        public static CharacterPickScreen CharacterPick(GameObject canvas)
        {
            CharacterPickScreen screen = Ui.Screen<CharacterPickScreen>(canvas, "CharacterPickScreen");
            PickerWithDisplay(screen, "ContinueButton", screen.ContinueButtonAction, "UI.Button.Continue", screen.BackButtonAction);
            return screen;
        }

        public static TeamPickScreen TeamPick(GameObject canvas)
        {
            TeamPickScreen screen = Ui.Screen<TeamPickScreen>(canvas, "TeamPickScreen");
            GameObject go = screen.gameObject;
            // TeamPick sets the button prefab and a Characters holder the way Picker does, but it
            // gives no selectedCharacterNameText. Its team panel comes from
            // StoryScreens.TeamPanel, the same builder the chapter progress screen uses.
            B.Set(screen,
                ("characterSelectionButtonPrefab", MainMenuWidgets.Load<CharacterButton>(MainMenuWidgets.CharacterButtonPath)),
                ("characterSelectionButtonHolder", B.Object("Characters", go).transform),
                ("teamPanel", StoryScreens.TeamPanel(go)));
            Ui.Button(go, "ContinueButton", screen.ContinueButtonAction, "UI.Button.Continue");
            Ui.Button(go, "BackButton", screen.BackButtonAction, "UI.Button.Back");
            return screen;
        }

        public static StagePickScreen StagePick(GameObject canvas)
        {
            StagePickScreen screen = Ui.Screen<StagePickScreen>(canvas, "StagePickScreen");
            GameObject go = screen.gameObject;
            B.Set(screen,
                ("stageNameText", Ui.Text(go, "StageName")),
                ("stagePreviewImage", B.Child<Image>(go, "StagePreview")));
            // The previous and next buttons get no key, so they carry no text.
            Ui.Button(go, "PreviousButton", screen.PreviousButtonAction);
            Ui.Button(go, "NextButton", screen.NextButtonAction);
            Ui.Button(go, "ContinueButton", screen.ContinueButtonAction, "UI.Button.Continue");
            Ui.Button(go, "BackButton", screen.BackButtonAction, "UI.Button.Back");
            return screen;
        }

        // The button prefab, the holder its copies go under and the selected character's name.
        private static void Picker(BaseScreen screen)
        {
            GameObject go = screen.gameObject;
            B.Set(screen,
                ("characterSelectionButtonPrefab", MainMenuWidgets.Load<CharacterButton>(MainMenuWidgets.CharacterButtonPath)),
                ("characterSelectionButtonHolder", B.Object("Characters", go).transform),
                ("selectedCharacterNameText", Ui.Text(go, "SelectedName")));
        }

        // A picker showing the selected character's tile, with the button that goes on with it and a back button.
        private static void PickerWithDisplay(BaseScreen screen, string buttonName, UnityAction onClick, string key, UnityAction back)
        {
            Picker(screen);
            // The selected character's tile only shows the pick: a tap on it does nothing (it has no character at first).
            CharacterButton display = MainMenuWidgets.CharacterButton("SelectedCharacter", screen.gameObject);
            display.IsResponsive = false;
            B.Set(screen, ("selectedCharacterDisplay", display));
            // The forward button takes its name, handler and key from the caller. The back button
            // is always named BackButton and uses the key "UI.Button.Back".
            Ui.Button(screen.gameObject, buttonName, onClick, key);
            Ui.Button(screen.gameObject, "BackButton", back, "UI.Button.Back");
        }
    }
}
