/*
 * Starts the game from the Preloader scene and checks what a later start on the same data folder
 * finds. The tests cover the save-mode choice on the first start, progress kept through the
 * periodic save, the energy recharge clock, and cloud sign-in. A last test checks that the shipped
 * characters, stages and story chapters are complete. Restart resets the runner and loads the
 * Preloader again. Data is read through the GameManager singleton on every access, so after
 * Restart it shows whatever the restarted game loaded.
 */
using System;
using Extensions.System;
using Game.Tests.Infrastructure;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        /// <summary>
        /// This is an expression-bodied property, so it returns the instance's current
        /// PersistentData each time rather than a copy taken once.
        /// </summary>
        private static PersistentData Data => Singleton<GameManager>.Instance.PersistentData;

        // The game started again on the same data folder, as after quitting the app.
        private void Restart()
        {
            Runner.Reset();
            LoadScene("Preloader");
            RunSeconds(4);   // the definitions download at the start
        }

        [Fact]
        public void FirstStartAsksTheSaveModeThenShowsTheMenu_SecondStartKeepsTheProgress()
        {
            LoadScene("Preloader");
            RunSeconds(2);
            // No save mode has been stored yet, so the first start stops at the identity mode
            // popup.
            Assert.Contains("popup IdentityModePopup", Screen());

            Do("press LocalModeButton");
            RunSeconds(1);
            // Partway through loading, the progress text shows a value from 1% to 99%.
            Assert.Matches("Progress: [1-9][0-9]?%", Screen());
            RunSeconds(3);
            Assert.Equal("Logo", ActiveScene);
            CharacterManager characters = Singleton<GameManager>.Instance.CharacterManager;
            Assert.All(characters.GetAllIdentifiers(), id => Assert.True(characters.IsCharacterDownloaded(id)));
            // Local mode is stored as 0 under authModeKey, and cloud mode as 1.
            Assert.Equal(0, PlayerPrefs.GetInt(Preloader.authModeKey));
            Assert.False(UM_GameServiceManager.Instance.IsConnected);
            // A new local save unlocks exactly the characters 1, 17 and 19, in that order.
            Assert.Equal(new[] { 1, 17, 19 }, Array.ConvertAll(Data.unlockedCharacters, c => c.identifier));

            RunSeconds(6);
            Assert.Equal("MainMenu", ActiveScene);
            Assert.Contains("screen SplashScreen", Screen());
            Do("SplashScreen PointerUpAction");
            RunSeconds(2.5f);
            Assert.Contains("screen MainScreen", Screen());

            // These values reach the disk only through the periodic save, so the test runs one
            // second past the 30-second interval before restarting.
            Data.gems = 1234;
            Data.currentEnergy = 7;
            Data.secondsToRechargeEnergy = 600;
            RunSeconds(31);   // the game saves every 30 s

            Restart();
            // The stored save mode lets the second start skip the popup.
            Assert.DoesNotContain("IdentityModePopup", Screen());
            Assert.Equal("Logo", ActiveScene);
            Assert.Equal(1234, Data.gems);
            Assert.Equal(7, Data.currentEnergy);
            Assert.Equal(new[] { 1, 17, 19 }, Array.ConvertAll(Data.unlockedCharacters, c => c.identifier));
        }

        [Fact]
        public void EnergyRisesOneEvery600SecondsBelowTen_AndTimeAwayIsCreditedAtTheNextStart()
        {
            // Storing local mode beforehand skips the popup, so the test needs only a few frames
            // of start-up.
            PlayerPrefs.SetInt(Preloader.authModeKey, 0);
            LoadScene("Preloader");
            RunFrames(30);
            Data.currentEnergy = 8;
            Data.secondsToRechargeEnergy = 3;   // the clock ticks once a second

            // With the counter at 3, energy is still 8 after 1.5 s; by 3.5 s the counter has
            // reached zero, energy is 9, and a new 600-second count is running with up to two
            // ticks spent.
            RunSeconds(1.5f);
            Assert.Equal(8, Data.currentEnergy);
            RunSeconds(2);
            Assert.Equal(9, Data.currentEnergy);
            Assert.InRange(Data.secondsToRechargeEnergy, 598, 600);

            // At ten energy the counter reaching zero adds nothing.
            Data.currentEnergy = 10;
            Data.secondsToRechargeEnergy = 1;
            RunSeconds(3);
            Assert.Equal(10, Data.currentEnergy);

            // Spent from a full bar, it comes back after a whole recharge, not at the next tick.
            Data.SpendEnergy(1);
            // Spending one point from ten starts a full 600-second recharge, so energy is still 9
            // after 598 s and back to 10 after 601 s.
            RunSeconds(598);
            Assert.Equal(9, Data.currentEnergy);
            RunSeconds(3);
            Assert.Equal(10, Data.currentEnergy);

            // A save left 1300 s ago with 7 energy: two points and 100 s of the next one.
            Data.currentEnergy = 7;
            Data.secondsToRechargeEnergy = 600;
            // The timestamp is in Unix milliseconds, and the save is written through the identity
            // manager so that the restart reads these values.
            Data.timestampLast = DateTime.UtcNow.AddSeconds(-1300).ToUnixMillisecs();
            PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save(Data);

            Restart();
            // 1300 s covers two full recharges of 600 s, which takes energy from 7 to 9 and leaves
            // 100 s toward the next point, so 600 − 100 = 500 seconds remain.
            Assert.Equal(9, Data.currentEnergy);
            Assert.InRange(Data.secondsToRechargeEnergy, 495, 500);   // less the seconds of the start
        }

        [Fact]
        public void CloudModeSignsInAndLoadsTheAccountSave_AndStaysSignedIn()
        {
            PersistentData cloud = new PersistentData { gems = 4321 };
            // The cloud save is stored under the type's name before the start, so signing in can
            // find it.
            UM_GameServiceManager.Instance.SaveCloudData(nameof(PersistentData), JsonUtility.ToJson(cloud));

            LoadScene("Preloader");
            RunFrames(2);
            Do("press CloudModeButton");
            RunSeconds(1);
            Assert.Equal(1, PlayerPrefs.GetInt(Preloader.authModeKey));
            // Choosing cloud mode stores 1 and replaces the local data with the account's save.
            Assert.Equal(4321, Data.gems);

            Restart();
            Assert.DoesNotContain("IdentityModePopup", Screen());
            // With mode 1 stored, the restart signs in again without showing the popup.
            Assert.True(UM_GameServiceManager.Instance.IsConnected);
            Assert.Equal(4321, Data.gems);
        }

        [Fact]
        public void ContentLoads_CharactersWithTheirModels_TheInfinityStage_AndSixChapters()
        {
            PlayerPrefs.SetInt(Preloader.authModeKey, 0);
            LoadScene("Preloader");
            RunFrames(30);
            GameManager game = Singleton<GameManager>.Instance;
            int count = game.CharacterManager.CharacterCount;
            // The game must ship at least twenty characters.
            Assert.True(count >= 20);
            for (int id = 0; id < count; id++)
            {
                // Each character is retrieved in full, and each name, in PascalCase, needs a
                // Profile.<Name>.Story string.
                game.CharacterManager.RetrieveFullCharacter(id);
                Assert.True(Localization.HasString("Profile." + game.CharacterManager.GetCharacter(id).Name.ToPascalCase() + ".Story"));
            }
            RunFrames(2);
            foreach (GameCharacter character in game.CharacterManager.GetAllCharacters())
            {
                GameObject model = character.CharacterDefinition.characterPrefab;
                Assert.NotNull(model.GetComponent<SelectionParameters>());
                Assert.NotNull(model.GetComponentInChildren<SkinnedMeshRenderer>());
                Assert.NotNull(character.Portrait.texture);
            }
            Assert.Contains(game.StageManager.StageNames, name => name.Contains("infinity"));

            for (int id = 1; id <= 6; id++)
            {
                StoryChapter chapter = Resources.Load<GameObject>("StoryChapters/Chapter" + id).GetComponent<StoryChapter>();
                Assert.Equal(id, chapter.Identifier);
                Assert.Contains(chapter.StoryCombatNodes, node => node.IsFinal);
                // Every enemy must be a valid character identifier, from 0 to count − 1.
                Assert.All(chapter.StoryCombatNodes, node => Assert.InRange(node.EnemyIdentifier, 0, count - 1));
                // Only combat nodes are ever traversed, so a combat node behind a reward node would never open.
                Assert.All(chapter.StoryCombatNodes, node => Assert.All(node.PreviousNodes, previous => Assert.IsType<StoryCombatNode>(previous)));
                // Each chapter must also contain at least one reward node.
                Assert.Contains(chapter.storyNodes, node => node is StoryRewardNode);
            }
        }
    }
}
