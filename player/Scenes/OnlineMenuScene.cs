// Builds the "OnlineMenu" scene: a ScreenManager with the sync, fighter pick and stage pick screens (the pick screens as the
// MainMenu scene builds them), the 3D preview holder, and the OnlineMenuSceneManager that runs the host or the client.
using Player.Scenes.MainMenu;
using UnityEngine;

namespace Player.Scenes
{
    public static class OnlineMenuScene
    {
        public const string Name = "OnlineMenu";

        public static void Register() => Engine.RegisterScene(Name, Build);

        public static void Build()
        {
            // Where the fighter pick screen puts the 3D model of the picked character.
            new GameObject("CharacterHolder") { tag = "Respawn" };

            GameObject canvas = B.Object("Canvas");
            B.Add<Canvas>(canvas);
            SyncScreen sync = Ui.Screen<SyncScreen>(canvas, "SyncScreen");
            B.Set(sync, ("titleText", Ui.Text(sync.gameObject, "Title")));
            Ui.Button(sync.gameObject, "CancelButton", sync.CancelButtonAction, "UI.Button.Back");
            BaseScreen[] screens = { sync, PickScreens.CharacterPick(canvas), PickScreens.StagePick(canvas) };

            B.Add<ScreenManager>(B.Object("ScreenManager"), ("screens", screens));
            B.Add<OnlineMenuSceneManager>(B.Object("OnlineMenuSceneManager"));
            B.FillPlaceholders(canvas);
        }
    }
}
