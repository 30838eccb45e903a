using System.Collections.Generic;
using System.Linq;
using Game.Tests.Infrastructure;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Steps shared by the fight and story tests: the menu opened at a screen, taps, a fight prepared directly.</summary>
    public abstract class FightTest : GameTest
    {
        protected static GameManager Game => Singleton<GameManager>.Instance;
        protected static PersistentData Save => Game.PersistentData;

        /// <summary>The main menu scene, opened at the given screen.</summary>
        protected void OpenMenu(GameScreen screen)
        {
            Game.mainMenuInitialScreen = screen;
            LoadScene("MainMenu");
            RunSeconds(1);
        }

        /// <summary>Types the lines (none may fail), then runs the given seconds.</summary>
        protected void Tap(float seconds, params string[] lines)
        {
            foreach (string line in lines) Assert.DoesNotContain("error", Do(line));
            RunSeconds(seconds);
        }

        /// <summary>Prepares a fight through FightManager, as the menus do, and goes to the fight scene.</summary>
        protected void PrepareFight(PlayMode mode, int player, int foe, int stage)
        {
            Game.gameMode = mode;
            Game.FightManager.RequestFight(player, foe, stage);
            RunFrames(5);
            LoadScene("UFEPreloader");
            RunSeconds(1);
        }

        /// <summary>Knocks the player out in each round until the game ends (one round in story and survival, two of three in arcade).</summary>
        protected void KnockOut(int player)
        {
            while (Find<CustomBattleGUI>() != null) Tap(2.5f, "UFE KO " + player);
        }

        protected static int Experience(int character) => Data(character).experiencePoints;

        protected static PersistentCharacterData Data(int character) => Save.unlockedCharacters.First(c => c.identifier == character);

        protected static string[] ShownScreens() =>
            Object.FindObjectsOfType<BaseScreen>().Where(s => s.GetComponent<Animator>().GetBool("Shown")).Select(s => s.GetType().Name).ToArray();

        /// <summary>The popups open (a closed one goes half a second later).</summary>
        protected static string[] Popups() => Object.FindObjectsOfType<Popup>().Select(p => p.GetType().Name).ToArray();
    }

    public class FightTests : FightTest
    {
        // Issue 5, the battle screen: bars, alerts, pause, time out, and the stats the end popup shows.
        [Fact]
        public void BattleScreenFollowsTheFight()
        {
            PrepareFight(PlayMode.Versus, 1, 2, 0);
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal(9, Save.currentEnergy);
            CustomBattleGUI gui = Find<CustomBattleGUI>();
            Assert.Contains("MainAlertText: Round 1", Screen());
            Assert.Contains("Player1Name: Nova", Screen());

            Tap(0.1f, "UFE Hit 2 200", "UFE Move 1", "UFE Block 1", "UFE Gauge 1 500", "UFE Combo 1 4");
            Assert.Equal(1 - 200f / UFE.GetPlayer2().lifePoints, gui.player2LifeBar.FillRatio, 3);
            Assert.Equal(0.5f, gui.player1SpecialBar.FillRatio, 3);
            Assert.Equal(0f, gui.player2SpecialBar.FillRatio, 3);

            Tap(1, "CustomBattleGUI ShowPauseScreen", "UFE Hit 2 200");
            Assert.True(UFE.isPaused());
            Assert.Equal(new[] { "PauseGamePopup" }, Popups());
            Tap(1, "press ResumeButton");
            Assert.False(UFE.isPaused());
            Assert.Equal(1 - 200f / UFE.GetPlayer2().lifePoints, gui.player2LifeBar.FillRatio, 3);

            UFE.config.roundOptions.timer = float.PositiveInfinity;   // no time limit from the next round
            Tap(1, "UFE TimeOut");
            Assert.Contains("MainAlertText: Time out!", Screen());
            Tap(4);
            Assert.Equal(2, UFE.config.currentRound);
            Assert.Contains("Timer: <mspace=3.5em>∞", Screen());
            Assert.Contains("MainAlertText: Round 2", Screen());
            Assert.Contains("Player1AlertText: 4 Hits", Screen());
            Tap(0.5f, "UFE KO 2");
            Assert.Contains("MainAlertText: K.O.", Screen());
            Tap(2);
            string screen = Screen();
            Assert.Contains("titleText: Victory!", screen);
            Assert.Contains("statsText_Left: Hits / You: 1   Foe: 0", screen);
            Assert.Contains("statsText_Right: Accuracy / You: 50%   Foe: 0%", screen);
            Assert.Contains("statsText_ComboInfo: Best combo: 4", screen);
        }

        // Issue 5: the fight's preloader with no energy left (a retry) shows the message and returns to the menu.
        [Fact]
        public void PreloaderWithoutEnergyReturnsToTheMenu()
        {
            PrepareFight(PlayMode.Versus, 1, 2, 0);
            KnockOut(2);
            Save.currentEnergy = 0;
            Tap(1, "press RetryButton");
            Assert.Contains("caption: Returning to the main menu.", Screen());
            Tap(3, "press closeButton");
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
        }

        // Issue 6 job 1: versus menu, character pick, stage pick, a fight against a CPU foe, then retry and characters.
        [Fact]
        public void ArcadeFightEndsInTheVersusPopup()
        {
            OpenMenu(GameScreen.Main);
            Tap(2.5f, "MainScreen VersusModeButtonAction");
            Tap(2.5f, "VersusMenuScreen VersusMenuItemClick 1");
            Assert.Equal(3, Object.FindObjectsOfType<CharacterButton>().Count(b => b.LinkedCharacter != null));
            Tap(0.5f, "CharacterButton@CharacterButton(Clone) CallEvent");
            Assert.Contains("SelectedName: Nova", Screen());
            Assert.True(Game.CharacterManager.IsCharacterDownloaded(1));
            Tap(2.5f, "CharacterPickScreen ContinueButtonAction");
            Assert.Contains("StageName: infinity arena", Screen());
            Tap(0, "StagePickScreen PreviousButtonAction");
            Assert.Contains("StageName: volcano pit", Screen());
            Tap(2, "StagePickScreen NextButtonAction", "StagePickScreen NextButtonAction", "StagePickScreen ContinueButtonAction");
            Assert.Same(Game.StageManager.GetGameStage(1).StageDefinition, Game.FightManager.stageDefinition);
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal(GameMode.VersusMode, UFE.gameMode);
            GameCharacter foe = Game.FightManager.FoeGameCharacter;

            KnockOut(2);
            Assert.Contains("titleText: Victory!", Screen());
            Assert.Equal(ExperienceByLevel(Game.FightManager.FoeEffectiveLevel), Experience(1));
            Tap(2, "press RetryButton");
            Assert.Equal(8, Save.currentEnergy);
            Assert.Equal(foe.Name, UFE.GetPlayer2().characterName);
            KnockOut(1);
            Assert.Contains("titleText: Defeat", Screen());
            Tap(3, "press CharactersButton");
            Assert.Equal(new[] { "CharacterPickScreen" }, ShownScreens());
        }

        private static int ExperienceByLevel(int foeLevel) => foeLevel >= 4 ? 50 : foeLevel >= 2 ? 35 : 20;

        // The arcade win's experience goes by the foe's level: 20 below level 2, 35 below 4, 50 from 4.
        [Fact]
        public void ArcadeExperienceGoesByTheFoesLevel()
        {
            Game.FightManager.SetFoeCustomLevel(1);
            PrepareFight(PlayMode.Versus, 1, 2, 0);
            foreach (int level in new[] { 2, 4 })
            {
                KnockOut(2);
                Game.FightManager.SetFoeCustomLevel(level);
                Tap(2, "press RetryButton");
            }
            KnockOut(2);
            Assert.Equal(20 + 35 + 50, Experience(1));
        }

        // An online client's fighter is player 2: its win credits its own fighter, by the host fighter's level (player 1's, not the foe override).
        [Fact]
        public void OnlineClientsWinCreditsItsOwnFighter()
        {
            Game.isNetworkHost = false;
            Game.FightManager.SetFoeCustomLevel(4);
            PrepareFight(PlayMode.Online, 1, 17, 0);
            KnockOut(1);
            Assert.Contains("titleText: Victory!", Screen());
            Assert.Equal((0, ExperienceByLevel(0)), (Experience(1), Experience(17)));
        }

        // Issue 6 job 2: a team of three fights foes not in the team on the stages in turn until the team is out.
        [Fact]
        public void SurvivalFightsOnUntilTheTeamIsOut()
        {
            OpenMenu(GameScreen.Main);
            Tap(2.5f, "MainScreen VersusModeButtonAction");
            Tap(2.5f, "VersusMenuScreen VersusMenuItemClick 0");
            Tap(2, "CharacterButton#0 CallEvent", "CharacterButton#1 CallEvent", "CharacterButton#2 CallEvent", "TeamPickScreen ContinueButtonAction");
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal(1, UFE.config.roundOptions.totalRounds);

            KnockOut(2);
            Assert.Contains("titleText: You won!", Screen());
            Assert.Contains("subtitleText: Combat 1 / Experience earned: 20", Screen());
            foreach (int fighter in new[] { 1, 17, 19 })
            {
                Tap(2, "press ContinueButton");
                Assert.Equal(fighter, Game.FightManager.PlayerGameCharacter.Identifier);
                KnockOut(1);
            }
            Assert.Contains("titleText: Game over", Screen());
            Assert.All(new[] { 1, 17, 19 }, id => Assert.Equal(20, Experience(id)));
            Assert.False(Find<SurvivalModeEndPopup>().transform.Find("ContinueButton").gameObject.activeSelf);
            Game.mainMenuInitialScreen = GameScreen.StoryProgress;
            Tap(3, "press RetreatButton");
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
        }

        // Survival foes are never in the team, fight on the stages in turn, at the team's highest level plus 0 to 2;
        // the end popup shows the team's health, and the eighth combat gives the achievement.
        [Fact]
        public void SurvivalFoesStagesAndTheEighthCombat()
        {
            int[] team = { 1, 17, 19 };
            Data(17).level = 3;
            Game.gameMode = PlayMode.Survival;
            Game.SurvivalModeManager.Initialize(team);
            Game.SurvivalModeManager.SetFirstAliveCharacterHealthRatio(0);
            IList<int> stages = Game.StageManager.StageIdentifiers;
            for (int combat = 0; combat < 8; combat++)
            {
                Game.SurvivalModeManager.RequestFight();
                RunFrames(5);
                Assert.DoesNotContain(Game.FightManager.FoeGameCharacter.Identifier, team);
                Assert.InRange(Game.FightManager.FoeEffectiveLevel, 3, 5);
                Assert.Same(Game.StageManager.GetGameStage(stages[combat % stages.Count]).StageDefinition, Game.FightManager.stageDefinition);
            }
            LoadScene("UFEPreloader");
            RunSeconds(1);
            Tap(0, "UFE Hit 1 " + UFE.GetPlayer1().lifePoints / 2);
            KnockOut(2);
            Assert.Contains("subtitleText: Combat 8", Screen());
            Assert.True(Save.achievements[3]);
            CharacterPortrait[] portraits = Find<SurvivalModeEndPopup>().GetComponentsInChildren<CharacterPortrait>();
            Assert.Equal(new[] { 0f, 0.5f, 1f }, portraits.Select(p => (float)System.Math.Round(p.HealthRatio, 2)));
            Assert.Equal(new[] { true, false, false }, portraits.Select(p => p.CrossedOut));
        }

        // Issue 6 job 3: the gym's practice fight is a training room fight with no end, on the "infinity" stage, spending no energy;
        // its foe fights at its own level, whatever level a story fight before it set.
        [Fact]
        public void PracticeSpendsNoEnergyMeetsTheFoeAtItsOwnLevelAndIsLeftThroughThePause()
        {
            Game.FightManager.SetFoeCustomLevel(5);
            OpenMenu(GameScreen.Main);
            Tap(2.5f, "MainScreen TrainingModeButtonAction");
            Tap(2.5f, "GymScreen GymMenuItemClick 0");
            Tap(0.5f, "CharacterPickScreen ContinueButtonAction");   // nothing picked yet: ignored
            Assert.Contains("CharacterPickScreen", ShownScreens());
            Tap(2, "CharacterButton@CharacterButton(Clone) CallEvent", "CharacterPickScreen ContinueButtonAction");
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal(GameMode.TrainingRoom, UFE.gameMode);
            Assert.Equal(10, Save.currentEnergy);
            Assert.Equal(800, UFE.GetPlayer2().lifePoints);
            Assert.Contains("infinity", Game.StageManager.GetGameStage(Game.StageManager.StageIdentifiers
                .First(id => Game.StageManager.GetGameStage(id).StageDefinition == Game.FightManager.stageDefinition)).Name);

            Tap(3, "UFE KO 2", "UFE TimeOut");
            Assert.NotNull(Find<CustomBattleGUI>());
            Assert.Equal(UFE.GetPlayer2().lifePoints, UFE.GetPlayer2().currentLifePoints);
            Tap(3, "CustomBattleGUI ShowPauseScreen", "press LeaveButton");
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
        }

        // Issue 6 job 5: experience that reaches the next level promotes the character on the next main menu load.
        [Fact]
        public void ExperienceReachingTheNextLevelPromotesOnTheMenu()
        {
            Data(1).experiencePoints = 490;
            Game.FightManager.SetFoeCustomLevel(0);
            PrepareFight(PlayMode.Versus, 1, 2, 0);
            KnockOut(2);
            Tap(3, "press MainMenuButton");
            Assert.Contains("Level: Nova reached level 1!", Screen());
            Assert.Equal((1, 0), (Data(1).level, Data(1).experiencePoints));
        }

        // Promotion thresholds: 500, 1500, 5000, 12500 and 50000 points from levels 0 to 4, one level a load.
        [Fact]
        public void PromotionThresholds()
        {
            int[][] before = { new[] { 0, 500 }, new[] { 1, 1499 }, new[] { 2, 5000 }, new[] { 3, 12499 }, new[] { 4, 50000 }, new[] { 5, 99999 } };
            Save.unlockedCharacters = before.Select((b, i) => new PersistentCharacterData(i) { level = b[0], experiencePoints = b[1] }).ToArray();
            OpenMenu(GameScreen.Main);
            Assert.Equal(new[] { 1, 1, 3, 3, 5, 5 }, Save.unlockedCharacters.Select(c => c.level));
            Tap(1, "press OkButton");
            Tap(1, "press OkButton");
            Assert.Contains("Level: Volt reached level 5!", Screen());
            Assert.True(Save.achievements[1]);
        }
    }
}
