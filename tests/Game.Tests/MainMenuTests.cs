/*
 * Drives the MainMenu scene through typed lines, then checks the screen dump, the singletons and
 * the saved data. Most tests reach the main screen through StartAtMainScreen, which loads the
 * scene only when another scene is active, taps the splash screen and waits out the transition.
 * ShownScreens keeps the second word of each dump line that starts with "screen ", so a
 * one-element array means exactly one screen is up. Shown<T> reads the "Shown" bool on the
 * Animator of the first T found. The waits after presses let transitions finish before the next
 * check.
 */
using System.Linq;
using Game.Tests.Infrastructure;
using PriledexSystem;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : GameTest
    {
        // Issue 4 job 3: from the main screen to each screen and back, and the settings popup.
        [Fact]
        public void MainScreenGoesToEachScreenAndBack()
        {
            LoadScene("MainMenu");
            // After a second only the splash screen is up, and the upper bar is still hidden.
            RunSeconds(1);
            Assert.Equal(new[] { "SplashScreen" }, ShownScreens());
            Assert.False(Shown<UpperBarDecoration>());
            StartAtMainScreen();
            Assert.True(Shown<UpperBarDecoration>());

            // Each entry holds the line that opens a screen, that screen's name and the line that
            // leaves it; Versus and Gym leave through menu item 3, not a back button.
            foreach (var (open, screen, back) in new[]
            {
                ("MainScreen StoryModeButtonAction", "StoryChapterSelectionScreen", "StoryChapterSelectionScreen BackButtonAction"),
                ("MainScreen VersusModeButtonAction", "VersusMenuScreen", "VersusMenuScreen VersusMenuItemClick 3"),
                ("MainScreen TrainingModeButtonAction", "GymScreen", "GymScreen GymMenuItemClick 3"),
                ("MainScreen CollectionButtonAction", "CollectionScreen", "CollectionScreen BackButtonAction"),
                ("UpperBarDecoration ShopButtonAction", "ShopScreen", "ShopScreen BackButtonAction"),
            })
            {
                // An empty output means the typed line ran with nothing to report.
                Assert.Equal("", Do(open));
                // 2.5 s covers the screen transition.
                RunSeconds(2.5f);
                Assert.Equal(new[] { screen }, ShownScreens());
                // The back button of the menu shows on the story screens (indices 3 and 4) only.
                Assert.Equal(screen == "StoryChapterSelectionScreen", Find<MainMenuBackButton>().Shown);
                Assert.Equal("", Do(back));
                RunSeconds(2.5f);
                // Each way back ends on MainScreen, so the next entry starts from the same place.
                Assert.Equal(new[] { "MainScreen" }, ShownScreens());
            }

            Do("UpperBarDecoration SettingsButtonAction");
            RunFrames(1);
            // The popup shows after a single frame.
            Assert.Contains("popup SettingsPopup", Screen());
            Do("press closeButton");
            // Closing takes longer than opening, so two seconds pass before the popup is gone.
            RunSeconds(2);
            Assert.DoesNotContain("popup SettingsPopup", Screen());
        }

        // The first screen shows as the scene starts, so a switch asked for in its first frame (a tap, a client's connection) is taken.
        [Fact]
        public void SwitchFromTheScenesFirstFrameIsTaken()
        {
            LoadScene("MainMenu");
            RunFrames(1);
            // Only one frame has run here, while StartAtMainScreen waits a full second first.
            Do("SplashScreen PointerUpAction");
            RunSeconds(2.5f);
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
        }

        // Issue 4 job 4: music and sound off (applied and saved), language, connecting the account, the cheats panel.
        [Fact]
        public void SettingsSwitchSoundsLanguageAccountAndOpenCheats()
        {
            // Nothing is loaded yet in a fresh test, so this loads MainMenu.
            StartAtMainScreen();
            Do("UpperBarDecoration SettingsButtonAction");
            RunFrames(1);
            Do("press MusicToggle");
            Do("press SoundToggle");
            Assert.True(Singleton<AudioManager>.Instance.MusicMuted);
            Assert.True(Singleton<AudioManager>.Instance.EffectSoundMuted);

            // The English label becomes "Historia" and the saved language becomes "es".
            Do("press LanguageButton");
            Assert.Contains("StoryButton: Historia", Screen());
            Assert.Equal("es", Singleton<GameManager>.Instance.PersistentData.language);

            Do("press ConnectButton");
            RunFrames(1);
            Do("press AcceptButton");
            RunSeconds(1);
            Assert.False(PriledexSystem.Singleton<IdentityManager>.Instance.IsGuest);
            // After the switch, the button's label reads "Conectado" in Spanish.
            Assert.Contains("ConnectButton: Conectado", Screen());

            CanvasGroup cheats = GameObject.FindGameObjectWithTag("CheatsPanel").GetComponent<CanvasGroup>();
            // An alpha of 0 means the panel is hidden until it is searched for.
            Assert.Equal(0f, cheats.alpha);
            Do("SettingsPopup SearchAndOpenCheatsPanel");
            Assert.Equal(1f, cheats.alpha);
            Do("press CloseButton");
            Assert.Equal(0f, cheats.alpha);
            // Reopening after a close shows that the panel can open more than once.
            Do("SettingsPopup SearchAndOpenCheatsPanel");
            Assert.Equal(1f, cheats.alpha);

            Do("press acceptButton");
            RunSeconds(2);
            Assert.DoesNotContain("popup MessageBoxPopup", Screen());
            Do("press acceptButton");
            // The settings are read back from the identity's save, not from memory, so this checks
            // what was saved.
            PersistentData saved = PriledexSystem.Singleton<IdentityManager>.Instance.Load<PersistentData>();
            Assert.False(saved.musicOn || saved.soundOn);
            Assert.Equal("es", saved.language);
        }

        // A switch that fails on an unreadable account save leaves the player a guest, offered to connect again.
        [Fact]
        public void FailedAccountSwitchLeavesTheSettingsOfferingToConnect()
        {
            // An unparseable cloud save makes the account switch fail.
            UM_GameServiceManager.Instance.SaveCloudData(nameof(PersistentData), "{ broken");
            StartAtMainScreen();
            Do("UpperBarDecoration SettingsButtonAction");
            RunFrames(1);
            Do("press ConnectButton");
            RunFrames(1);
            Do("press AcceptButton");
            RunSeconds(1);
            Assert.Contains("Could not connect.", Screen());
            Assert.True(PriledexSystem.Singleton<IdentityManager>.Instance.IsGuest);
            // The appended newline makes the match need "Connect" at the end of a line, even when
            // it is the dump's last line.
            Assert.Contains("ConnectButton: Connect\n", Screen() + "\n");
        }

        // Issue 4 job 5: each cheat changes what it names; deleting all data starts the game again.
        [Fact]
        public void CheatsChangeWhatTheyName()
        {
            StartAtMainScreen();
            // The asserts read this reference after the cheats, so they depend on the cheats
            // changing this object rather than replacing it.
            PersistentData data = Singleton<GameManager>.Instance.PersistentData;
            Do("UpperBarDecoration SettingsButtonAction");
            RunFrames(1);
            Do("SettingsPopup SearchAndOpenCheatsPanel");

            Do("press ObtainGems");
            Do("press ObtainCapsules");
            Do("press ZeroEnergy");
            Assert.Contains("Gems: 1000", Screen());
            Assert.Contains("Energy: 0/10", Screen());
            // Each capsule cheat gives five of each kind.
            Assert.Equal((5, 5), (data.lifeCapsules, data.plutoniumCapsules));
            Do("press RemoveGems");
            Do("press RemoveCapsules");
            Do("press RestoreEnergy");
            Assert.Equal((0, 0, 0, 10), (data.gems, data.lifeCapsules, data.plutoniumCapsules, data.currentEnergy));

            Do("press UnlockAllCharacters");
            Assert.Equal(Singleton<GameManager>.Instance.CharacterManager.CharacterCount, data.unlockedCharacters.Length);
            Do("press MaximizeLevelOfACharacter");
            Assert.Contains(data.unlockedCharacters, c => c.level == 5);
            Do("press UnlockAllStoryChapters");
            // All six story chapters end up completed.
            Assert.Equal(6, data.chapterProgresses.Count(p => p.isCompleted));

            // A training character and an end time are set, so there is a training for the cheat
            // to complete.
            data.trainingCharacterIdentifier = 1;
            data.timestampToCompleteTraining = 20_000_000;
            Do("press CompleteCurrentTraining");
            // 240 × 60 000 = 14 400 000 comes off the end time, leaving 5 600 000.
            Assert.Equal(20_000_000 - 240 * 60_000, data.timestampToCompleteTraining);

            Do("press SwitchLanguage");
            Assert.Equal("es", Localization.CurrentLanguage);

            Do("press DeleteAllData");
            RunFrames(1);
            // Deleting all data returns to the Preloader within one frame.
            Assert.Equal("Preloader", ActiveScene);
            Assert.Equal(0, PriledexSystem.Singleton<IdentityManager>.Instance.Load<PersistentData>().gems);
            // After the reset, the data holds zero gems and three unlocked characters.
            Assert.Equal(3, Singleton<GameManager>.Instance.PersistentData.unlockedCharacters.Length);
        }

        private void StartAtMainScreen()
        {
            // Callers that already loaded MainMenu keep their scene and just wait another second.
            if (ActiveScene != "MainMenu") LoadScene("MainMenu");
            RunSeconds(1);
            Do("SplashScreen PointerUpAction");
            RunSeconds(2.5f);
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
        }

        /// <summary>
        /// For example, the dump line "screen MainScreen" gives "MainScreen".
        /// </summary>
        private string[] ShownScreens() => Screen().Split('\n').Where(line => line.StartsWith("screen "))
            .Select(line => line.Split(' ')[1]).ToArray();

        private static bool Shown<T>() where T : Component => Find<T>().GetComponent<Animator>().GetBool("Shown");
    }
}
