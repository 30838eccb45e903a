using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class StoryTests : FightTest
    {
        private static readonly int[] Team = { 1, 17, 19 };

        private void StartChapter(int chapter) =>
            Tap(2.5f, "press Chapter" + chapter, "StoryChapterSelectionScreen ContinueButtonAction");

        // The chapter in progress with the starting team at these healths and these nodes cleared, opened from the chapter selection.
        private void ResumeChapter(int chapter, float[] health, params int[] cleared)
        {
            Save.currentChapterIdentifier = chapter;
            Save.currentChapterTeam = new PersistentStoryModeTeam { memberIdentifiers = Team, memberHealthRatios = health };
            Save.currentChapterTraversedNodes = cleared;
            OpenMenu(GameScreen.StoryChapterSelection);
            StartChapter(chapter);
        }

        private static readonly float[] FullHealth = { 1, 1, 1 };

        private float Health(int member) => Game.StoryModeManager.PlayerTeam[member].HealthRatio;

        // In chapter 1 the fighter (level 0) has 760 life points against a level 1 foe, and starts with one more.
        private static float FighterHealth(int damage) => (761f - damage) / 760;

        // Job 1: a new chapter asks for a team of three, then resumes with it.
        [Fact]
        public void NewChapterAsksForATeamOfThreeAndResumesWithIt()
        {
            OpenMenu(GameScreen.StoryChapterSelection);
            StartChapter(1);
            Assert.Equal(new[] { "TeamPickScreen" }, ShownScreens());
            Tap(0.5f, "CharacterButton#0 CallEvent", "CharacterButton#1 CallEvent", "TeamPickScreen ContinueButtonAction");
            Assert.Contains("You must select three different characters", Screen());
            Tap(2.5f, "press closeButton", "CharacterButton#2 CallEvent", "TeamPickScreen ContinueButtonAction");
            Assert.Equal(new[] { "StoryChapterProgressScreen" }, ShownScreens());
            Assert.Equal(Team, Save.currentChapterTeam.memberIdentifiers);

            Tap(2.5f, "StoryChapterProgressScreen ReturnButtonAction");
            Tap(2.5f, "MainScreen StoryModeButtonAction");
            StartChapter(1);
            Assert.Equal(new[] { "StoryChapterProgressScreen" }, ShownScreens());
            Assert.Equal(Team, new[] { 0, 1, 2 }.Select(i => Game.StoryModeManager.PlayerTeam[i].CharacterIdentifier));
        }

        // Job 2: a node opens once the node before it is cleared; the reward node (after the second combat) gives its reward once.
        [Fact]
        public void NodesOpenInOrderAndTheRewardIsGivenOnce()
        {
            ResumeChapter(1, FullHealth);
            Assert.Equal(101, Game.StoryModeManager.CurrentCombatNode.Identifier);
            Assert.False(Game.StoryModeManager.IsCombatNodeSelectable(102));
            Assert.False(Find<StoryRewardButton>().Interactable);

            ResumeChapter(1, FullHealth, 101, 102);
            Assert.Equal(104, Game.StoryModeManager.CurrentCombatNode.Identifier);
            Assert.True(Game.StoryModeManager.IsFightAvailable);
            Tap(1, "press StoryRewardButton(Clone)");
            Assert.Contains("RewardObtainedPopup", Popups());
            Tap(1, "press closeButton");
            Assert.Equal(100, Save.gems);
            Assert.Equal(new[] { 103 }, Save.collectedStoryRewards);
            StoryCombatButton node = UnityEngine.Object.FindObjectsOfType<StoryCombatButton>()[2];
            node.Selected = false;
            Tap(1, "press StoryCombatButton(Clone)#2");
            Assert.True(node.Selected);

            ResumeChapter(1, FullHealth, 101, 102);
            Assert.Null(Find<StoryRewardButton>());
        }

        // Job 2: a wounded member is healed with a life capsule, a knocked-out one revived with a plutonium capsule.
        [Fact]
        public void CapsulesHealAndReviveTheTeam()
        {
            Save.lifeCapsules = Save.plutoniumCapsules = 1;
            ResumeChapter(1, new[] { 0.25f, 0f, 1f });
            Tap(1, "TeamCharacterHealthBar#0 PressAction", "press YesButton");
            Tap(1, "TeamCharacterHealthBar#1 PressAction", "press YesButton");
            Assert.Equal(0.75f, Health(0), 3);
            Assert.Equal(0.5f, Health(1), 3);
            Assert.Equal(0, Save.lifeCapsules + Save.plutoniumCapsules);
            Assert.Equal(new[] { 0.75f, 0.5f, 1f }, Save.currentChapterTeam.memberHealthRatios);
        }

        // Job 2: with no capsules, NoItemsPopup offers a video that gives one.
        [Fact]
        public void WithoutCapsulesAVideoGivesOne()
        {
            Game.AdsManager.Initialize();
            ResumeChapter(1, new[] { 0.25f, 0f, 1f });
            Tap(1, "TeamCharacterHealthBar#1 PressAction");
            Assert.Contains("no plutonium capsules", Screen());
            Tap(1, "press VideoButton");
            Assert.Equal(1, Save.plutoniumCapsules);
            Assert.Empty(Popups());
            Tap(1, "TeamCharacterHealthBar#0 PressAction");
            Assert.Contains("no health capsules", Screen());
        }

        // Job 3: a won battle spends energy, gives experience, keeps the fighter's health and clears the node.
        [Fact]
        public void WonBattleGivesExperienceKeepsHealthAndClearsTheNode()
        {
            ResumeChapter(1, FullHealth);
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal(9, Save.currentEnergy);
            Tap(2.5f, "UFE Hit 1 200", "UFE KO 2");
            Assert.Contains("titleText: Victory!", Screen());
            Assert.Contains("experienceText: +100 experience", Screen());
            Tap(3, "press ContinueButton");
            Assert.Equal(new[] { "StoryChapterProgressScreen" }, ShownScreens());
            Assert.Equal(new[] { 101 }, Save.currentChapterTraversedNodes);
            Assert.Equal(FighterHealth(200), Health(0), 3);
            Assert.Equal(100, Experience(1));
            Assert.Equal(100, Experience(17));
        }

        // Job 3: a lost battle gives nothing, knocks the fighter out and leaves the node to fight again.
        [Fact]
        public void LostBattleLeavesTheNodeOpen()
        {
            ResumeChapter(1, FullHealth);
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Tap(2.5f, "UFE KO 1");
            Assert.Contains("titleText: Defeat", Screen());
            Tap(3, "press ContinueButton");
            Assert.Empty(Save.currentChapterTraversedNodes);
            Assert.Equal(0f, Health(0));
            Assert.Equal(0, Experience(1));
            Assert.Equal(17, Game.StoryModeManager.PlayerTeam.SelectedMember.CharacterIdentifier);
        }

        // Leaving a story battle from the pause popup asks first, keeps the fighter's health and returns to the map.
        [Fact]
        public void LeavingABattleKeepsTheFightersHealth()
        {
            ResumeChapter(1, FullHealth);
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Tap(1, "UFE Hit 1 400", "CustomBattleGUI ShowPauseScreen", "press LeaveButton");
            Assert.Contains("Leave the battle?", Screen());
            Tap(3, "YesNoPopup CancelButtonAction");
            Assert.Equal(new[] { "StoryChapterProgressScreen" }, ShownScreens());
            Assert.Equal(FighterHealth(400), Health(0), 3);
            Assert.Empty(Save.currentChapterTraversedNodes);
        }

        // Job 4: the final node won completes the chapter with its reward and offers the next one.
        [Fact]
        public void FinalNodeCompletesTheChapterAndOffersTheNext()
        {
            ResumeChapter(1, new[] { 0.5f, 1f, 1f }, 101, 102, 104);
            Assert.Equal(105, Game.StoryModeManager.CurrentCombatNode.Identifier);
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Tap(2.5f, "UFE KO 2");
            Tap(3, "press ContinueButton");
            Assert.Contains("Chapter completed", Screen());
            Tap(1, "press closeButton");
            Tap(1, "press closeButton");
            Assert.Equal(200, Save.gems);
            Assert.Contains("go on to the next chapter", Screen());
            Tap(3, "YesNoPopup AcceptButtonAction");
            Assert.Equal(new[] { "StoryChapterProgressScreen" }, ShownScreens());
            Assert.Equal(2, Save.currentChapterIdentifier);
            Assert.Equal(2, Game.StoryModeManager.CurrentStoryChapterPrefab.Identifier);
            Assert.Equal(FullHealth, Save.currentChapterTeam.memberHealthRatios);
        }

        // Job 4: after the sixth chapter the victory screen raises prestige and resets the story.
        [Fact]
        public void SixthChapterEndsTheStoryWithPrestige()
        {
            Save.chapterProgresses = Enumerable.Range(1, 5)
                .Select(i => new PersistentStoryChapterProgress { identifier = i, isCompleted = true, completionRatio = 1 }).ToArray();
            ResumeChapter(6, FullHealth, 601, 602, 604, 605);
            Tap(1, "press closeButton");
            Tap(3, "press closeButton");
            Assert.Equal(new[] { "StoryVictoryScreen" }, ShownScreens());
            Tap(3, "StoryVictoryScreen ContinueAction");
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
            Assert.Equal(1, Save.prestige);
            Assert.Equal(-1, Save.currentChapterIdentifier);
            Assert.Empty(Save.chapterProgresses);
        }

        // Job 4: the whole team knocked out ends the chapter.
        [Fact]
        public void KnockedOutTeamEndsTheChapter()
        {
            ResumeChapter(1, new[] { 0f, 0f, 1f });
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Tap(2.5f, "UFE KO 1");
            Tap(3, "press ContinueButton");
            Assert.Contains("Chapter lost", Screen());
            Tap(3, "press closeButton");
            Assert.Equal(new[] { "MainScreen" }, ShownScreens());
            Assert.Equal(-1, Save.currentChapterIdentifier);
        }

        // Job 5: with no energy, battle shows the insufficient-energy popup instead of fighting.
        [Fact]
        public void NoEnergyShowsTheInsufficientEnergyPopup()
        {
            ResumeChapter(1, FullHealth);
            Save.currentEnergy = 0;
            Tap(2, "StoryChapterProgressScreen BattleButtonAction");
            Assert.Equal("MainMenu", ActiveScene);
            Assert.Equal(new[] { "InsufficientEnergyPopup" }, Popups());
        }
    }
}
