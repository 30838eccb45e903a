// Builds the popups of the fight modes whose prefab holds more than blank placeholders: the pause popup (resume,
// options, leave), the story, versus and survival end popups (their buttons; survival's three team portraits in the
// win group), the no-items and insufficient-energy popups (their video and shop buttons), and the heal and revive
// questions of the story map, and the level-up popup (the character tile with its stars).
using Player.Scenes.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.Prefabs.PopupManagerPrefab;

namespace Player.Prefabs
{
    public static class FightPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(PauseGamePopup)), Pause);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(StoryModeEndPopup)), StoryEnd);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(VersusModeEndPopup)), VersusEnd);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(SurvivalModeEndPopup)), SurvivalEnd);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(NoItemsPopup)), NoItems);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(InsufficientEnergyPopup)), InsufficientEnergy);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(LevelUpPopup)), LevelUp);
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(HealPopup)), () => Capsule<HealPopup>("Popup.Heal.Title"));
            Engine.RegisterPrefab(PopupManagerPrefab.Path(typeof(RevivePopup)), () => Capsule<RevivePopup>("Popup.Revive.Title"));
        }

        // Resume is the popup's close button (its closing resumes the game).
        private static GameObject Pause()
        {
            GameObject root = Root(out PauseGamePopup popup, "Popup.Pause.Title");
            B.Set(popup, ("closeButton", Ui.Button(root, "ResumeButton", null, "UI.Button.Resume")));
            Tap(root, "OptionsButton", popup, nameof(PauseGamePopup.ShowOptionsPopup), "UI.Button.Options");
            Tap(root, "LeaveButton", popup, nameof(PauseGamePopup.ReturnToMainMenu), "UI.Button.Leave");
            return Done(root);
        }

        private static GameObject StoryEnd()
        {
            GameObject root = Root(out StoryModeEndPopup popup, null);
            Tap(root, "ContinueButton", popup, nameof(StoryModeEndPopup.ContinueButtonAction), "UI.Button.Continue");
            return Done(root);
        }

        private static GameObject VersusEnd()
        {
            GameObject root = Root(out VersusModeEndPopup popup, null);
            B.Set(popup,
                ("repeatButton", Tap(root, "RetryButton", popup, nameof(VersusModeEndPopup.RetryButtonAction), "UI.Button.Retry")),
                ("charactersButton", Tap(root, "CharactersButton", popup, nameof(VersusModeEndPopup.CharacterButtonAction), "UI.Button.Characters")));
            Tap(root, "MainMenuButton", popup, nameof(VersusModeEndPopup.MainMenuButtonAction), "UI.Button.ReturnToMain");
            return Done(root);
        }

        // The win group shows the team: a portrait with a health bar for each of the three fighters.
        private static GameObject SurvivalEnd()
        {
            GameObject root = Root(out SurvivalModeEndPopup popup, null);
            GameObject win = B.Object("WinGroup", root);
            CharacterPortrait[] portraits = new CharacterPortrait[3];
            for (int i = 0; i < portraits.Length; i++) portraits[i] = B.Child<CharacterPortrait>(win, "Fighter" + (i + 1));
            B.Set(popup,
                ("winGroup", B.Add<CanvasGroup>(win)),
                ("defeatGroup", B.Add<CanvasGroup>(B.Object("DefeatGroup", root))),
                ("characterPortraits", portraits),
                ("continueButton", Tap(root, "ContinueButton", popup, nameof(SurvivalModeEndPopup.ContinueButtonAction), "UI.Button.Continue")));
            Tap(root, "RetreatButton", popup, nameof(SurvivalModeEndPopup.RetreatButtonAction), "UI.Button.Retreat");
            return Done(root);
        }

        private static GameObject NoItems()
        {
            GameObject root = Root(out NoItemsPopup popup, null);
            Tap(root, "VideoButton", popup, nameof(NoItemsPopup.GoToShopButtonAction), "UI.Button.WatchVideo");
            B.Set(popup, ("closeButton", Ui.Button(root, "CloseButton", null, "UI.Button.Back")));
            return Done(root);
        }

        // Accepting goes to the shop (FightManager listens); the video gives energy.
        private static GameObject InsufficientEnergy()
        {
            GameObject root = Root(out InsufficientEnergyPopup popup, "Popup.InsufficientEnergy.Title");
            B.Set(popup,
                ("acceptButton", Ui.Button(root, "ShopButton", null, "UI.Button.Shop")),
                ("closeButton", Ui.Button(root, "CloseButton", null, "UI.Button.Back")));
            Tap(root, "VideoButton", popup, nameof(InsufficientEnergyPopup.VideoButtonAction), "UI.Button.WatchVideo");
            return Done(root);
        }

        private static GameObject LevelUp()
        {
            GameObject root = Root(out LevelUpPopup popup, null);
            B.Set(popup,
                ("characterButton", MainMenuWidgets.CharacterButton("Character", root)),
                ("levelText", B.Child<TextMeshProUGUI>(root, "Level")),
                ("closeButton", Ui.Button(root, "OkButton", null, "UI.Button.OK")));
            return Done(root);
        }

        // Using a capsule on a team member: yes (accept) or no (close).
        private static GameObject Capsule<T>(string titleKey) where T : Popup
        {
            GameObject root = Root(out T popup, titleKey);
            B.Set(popup,
                ("acceptButton", Ui.Button(root, "YesButton", null, "UI.Button.Yes")),
                ("closeButton", Ui.Button(root, "NoButton", null, "UI.Button.No")));
            return Done(root);
        }
    }
}
