// The MainMenu scene's objects over the screens: the upper bar, the back button and the (hidden) cheats panel.
using UnityEngine;

namespace Player.Scenes.MainMenu
{
    /// <summary>
    /// These objects are children of the same canvas as the screens, but MainMenuScene keeps them
    /// out of its screens array.
    /// </summary>
    internal static class Overlays
    {
        public static UpperBarDecoration UpperBar(GameObject canvas)
        {
            // The upper bar is made through Ui.Screen, so it gets an Animator like a screen does,
            // although MainMenuScene hands it to ScreenManager as a decoration.
            UpperBarDecoration bar = Ui.Screen<UpperBarDecoration>(canvas, "UpperBar");
            GameObject go = bar.gameObject;
            B.Set(bar,
                ("energyBarFill", B.Object("EnergyFill", go).transform),
                ("energyBarText", Ui.Text(go, "Energy")),
                ("energyBarTime", Ui.Text(go, "EnergyTime")),
                ("gemDisplayText", Ui.Text(go, "Gems")),
                ("reviveAmountText", Ui.Text(go, "PlutoniumCapsules")),
                ("healAmountText", Ui.Text(go, "LifeCapsules")));
            // These two buttons get no key, so Ui.Button adds neither a TextMeshProUGUI nor a
            // LocalizedText to them.
            Ui.Button(go, "SettingsButton", bar.SettingsButtonAction);
            Ui.Button(go, "ShopButton", bar.ShopButtonAction);
            return bar;
        }

        public static MainMenuBackButton BackButton(GameObject canvas)
        {
            // The back button is not made through Ui.Screen, so its Animator and CanvasGroup are
            // added here by hand before MainMenuBackButton.
            GameObject go = B.Object("MainMenuBackButton", canvas);
            B.Add<Animator>(go);
            B.Add<CanvasGroup>(go);
            return B.Add<MainMenuBackButton>(go);
        }

        /// <summary>
        /// Active but see-through, as SettingsPopup finds it by its tag (only active objects are found) and shows it;
        /// its Hide makes it see-through again.
        /// </summary>
        public static CheatController CheatsPanel(GameObject canvas)
        {
            GameObject go = B.Object("CheatsPanel", canvas);
            go.tag = "CheatsPanel";
            // Turning off interactable and blocksRaycasts, along with setting alpha to 0, lets
            // taps pass through the panel to what lies beneath it while the panel stays active.
            B.Add<CanvasGroup>(go, ("alpha", 0f), ("interactable", false), ("blocksRaycasts", false));
            CheatController cheats = B.Add<CheatController>(go);
            // None of the cheat buttons gets a key, so they have no text. Each one calls the
            // CheatController method of the same name directly.
            Ui.Button(go, "UnlockAllCharacters", cheats.UnlockAllCharacters);
            Ui.Button(go, "UnlockAllStoryChapters", cheats.UnlockAllStoryChapters);
            Ui.Button(go, "MaximizeLevelOfACharacter", cheats.MaximizeLevelOfACharacter);
            Ui.Button(go, "RestoreEnergy", cheats.RestoreEnergy);
            Ui.Button(go, "ZeroEnergy", cheats.ZeroEnergy);
            Ui.Button(go, "ObtainGems", cheats.ObtainGems);
            Ui.Button(go, "RemoveGems", cheats.RemoveGems);
            Ui.Button(go, "ObtainCapsules", cheats.ObtainCapsules);
            Ui.Button(go, "RemoveCapsules", cheats.RemoveCapsules);
            Ui.Button(go, "SwitchLanguage", cheats.SwitchLanguage);
            Ui.Button(go, "CompleteCurrentTraining", cheats.CompleteCurrentTraining);
            Ui.Button(go, "DeleteAllData", cheats.DeleteAllData);
            // The close button calls Hide on the controller.
            Ui.Button(go, "CloseButton", cheats.Hide);
            return cheats;
        }
    }
}
