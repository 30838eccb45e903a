/*
 * The tests drive the main menu through the GameTest harness: a scene is loaded, taps and calls
 * are sent as text commands through Do, frames or seconds are run, and then the player's data is
 * checked. Checks read two views of that data: Data is the live in-memory object, and Saved is
 * parsed again from PlayerPrefs, so an assertion on Saved also proves the change was persisted.
 * Shared helpers set the starting gems, check that every tap succeeded, accept capsule items one
 * by one, capture console output, and switch billing to paid for the length of one action.
 */
using System;
using System.IO;
using System.Linq;
using Game.Tests.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests : GameTest
    {
        /// <summary>
        /// Writing to this live object sets a test's starting state without going through any
        /// screen.
        /// </summary>
        private static PersistentData Data => Singleton<GameManager>.Instance.PersistentData;

        /// <summary>
        /// Each read parses the JSON stored under "PersistentData" again, so it shows only what was
        /// last saved.
        /// </summary>
        private static PersistentData Saved => JsonUtility.FromJson<PersistentData>(PlayerPrefs.GetString("PersistentData"));

        // The main menu past its splash, with the ads initialized and the given gems.
        private void MainMenu(int gems)
        {
            LoadScene("MainMenu");
            // The gems are written straight into the live data after the scene loads and before
            // the splash is left.
            Data.gems = gems;
            Do("AdsManager Initialize");
            Press("TapToStart");
            RunSeconds(1);
        }

        private void Press(string button)
        {
            // Do answers an empty string for a tap that worked and an "error: ..." text otherwise,
            // as the not-interactable checks below show, so any failed tap stops the test here.
            Assert.Equal("", Do("press " + button));
            RunFrames(2);
        }

        // Accepts the items of the open capsule one by one; answers the amounts they showed.
        private int[] OpenCapsule()
        {
            // The helper waits 2.1 seconds before it looks for the first item popup.
            RunSeconds(2.1f);
            var amounts = new System.Collections.Generic.List<int>();
            // Each pass reads one item, presses Accept, and then runs 0.6 seconds before it looks
            // again. The loop ends once no item popup is left.
            for (RewardCapsuleItemPopup item; (item = Find<RewardCapsuleItemPopup>()) != null; RunSeconds(0.6f))
            {
                // An item with no "Amount" text adds nothing, so the array can be shorter than the
                // number of items. int.Parse throws on a text that is not a number.
                TextMeshProUGUI amount = item.GetComponentsInChildren<TextMeshProUGUI>().FirstOrDefault(t => t.name == "Amount");
                if (amount != null) amounts.Add(int.Parse(amount.text));
                Press("Accept");
            }
            RunSeconds(0.6f);
            // After the last item, the capsule popup itself must also be gone.
            Assert.Null(Find<RewardCapsulePopup>());
            return amounts.ToArray();
        }

        [Fact]
        public void ShopTabsSwitchPagesAndGemCapsulesAreGrantedOnlyWhenPaid()
        {
            MainMenu(gems: 150);
            Do("UpperBarDecoration ShopButtonAction");
            RunSeconds(1);
            Press("EnergyTab");
            Assert.Equal(2, Find<ShopScreen>().GetComponentInChildren<CanvasGroupSwitcher>().ActiveIndex);

            Press("CapsulesTab");
            Press("CapsulePackSmall");
            // 150 gems is below the 200 cost, so the message is shown and nothing is bought;
            // acceptButton dismisses it.
            Assert.Contains("This costs 200 gems and you have 150.", Screen());
            Press("acceptButton");

            Data.gems = 300;
            Press("CapsulePackSmall");
            Press("AcceptButton");
            int[] amounts = OpenCapsule();

            Assert.Equal(3, amounts.Length);
            PersistentData saved = Saved;
            // 300 − 200 = 100 gems left after the purchase.
            Assert.Equal(100, saved.gems);
            // The amounts shown must equal the energy above 10 plus both capsule counts; for
            // example, shown 2, 1, 1 with energy 12 and one capsule of each gives 4 = 2 + 1 + 1.
            Assert.Equal(amounts.Sum(), saved.currentEnergy - 10 + saved.lifeCapsules + saved.plutoniumCapsules);
            Assert.Contains("Gems: 100", Screen());
        }

        [Theory]
        [InlineData(0, 0)]   // no hero owned: the hero is unlocked at the capsule's level
        [InlineData(24, 0)]  // every hero owned at level 0: one gains the capsule's levels
        [InlineData(24, 5)]  // every hero at the top level: gems instead
        public void HeroCapsuleUnlocksLevelsOrPaysForTheHero(int owned, int level)
        {
            MainMenu(gems: 500);
            // The owned heroes get identifiers 0 to owned − 1, all at the given level.
            Data.unlockedCharacters = Enumerable.Range(0, owned).Select(id => new PersistentCharacterData(id) { level = level }).ToArray();
            Do("UpperBarDecoration ShopButtonAction");
            RunSeconds(1);
            Press("CapsulePackMedium");
            Press("AcceptButton");
            OpenCapsule();

            PersistentData saved = Saved;
            // The sum of the current levels minus the starting sum (owned × level) is the number
            // of levels the capsule added.
            int heroLevel = saved.unlockedCharacters.Sum(c => c.level) - owned * level;
            if (level == 5)
            {
                Assert.Contains(saved.gems, new[] { 200, 400 });
                Assert.Contains("Repeated hero", Screen());
            }
            else
            {
                // With none owned, one hero is added (Math.Max(0, 1) = 1); with all 24 owned, the
                // count stays 24.
                Assert.Equal(Math.Max(owned, 1), saved.unlockedCharacters.Length);
                Assert.InRange(heroLevel, 1, 2);
            }
        }

        [Fact]
        public void VideosRewardOnlyWhenWatched()
        {
            MainMenu(gems: 0);
            Data.currentEnergy = 5;
            Do("UpperBarDecoration ShopButtonAction");
            RunSeconds(1);
            foreach (string tap in new[] { "GemsTab", "GemsTiny", "EnergyTab", "EnergyPackSmall", "ItemsTab", "Heal01Video", "Revive01Video" })
                Press(tap);

            PersistentData saved = Saved;
            // Each video tap grants its reward once: 100 gems, energy 5 → 7, and one capsule of
            // each kind.
            Assert.Equal((100, 7, 1, 1), (saved.gems, saved.currentEnergy, saved.lifeCapsules, saved.plutoniumCapsules));

            // A skipped rewarded ad, sent after the others, must leave the gems at 100.
            Do("AdsManager OnRewarded_Unity Skipped");
            Assert.Equal(100, Data.gems);
        }

        [Fact]
        public void RealMoneyPurchasesGrantNothingUnpaidAndStopTheInterstitialWhenPaid()
        {
            MainMenu(gems: 0);
            Do("UpperBarDecoration ShopButtonAction");
            RunSeconds(1);
            // Without Paying, billing answers unpaid, so none of these taps may grant gems or set
            // realPurchaseMade.
            foreach (string tap in new[] { "GemsTab", "GemsFew", "GemsMany", "NoAds", "Restore" }) Press(tap);
            Assert.Equal((0, false), (Data.gems, Data.realPurchaseMade));
            // Loading the menu writes "Interstitial" to the console while no real purchase has
            // been made.
            Assert.Contains("Interstitial", ConsoleOf(() => LoadScene("MainMenu")));

            // The shop's action is called directly under Paying, and it grants 500 gems.
            Paying(() => Do("ShopScreen GemsFewAction"));
            Assert.Equal((500, true), (Saved.gems, Saved.realPurchaseMade));
            RunSeconds(121);
            Assert.DoesNotContain("Interstitial", ConsoleOf(() => LoadScene("MainMenu")));
        }

        private static string ConsoleOf(Action action)
        {
            // Console.Out is put back in the finally block, so an action that throws does not
            // leave later output captured.
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        // The taps' purchases are paid (billing answers unpaid otherwise).
        private static void Paying(Action taps)
        {
            // TestPays is static and shared, so the finally block resets it even when a tap fails.
            StandardPurchasingModule.TestPays = true;
            try { taps(); } finally { StandardPurchasingModule.TestPays = false; }
        }

        [Fact]
        public void DailyRewardGivesCapsulesInTurnWithAVideoBetweenOnceADay()
        {
            MainMenu(gems: 0);
            Press("DailyRewardButton");
            // The stored timestamp is in Unix milliseconds; its UTC date must be today.
            Assert.Equal(DateTime.UtcNow.Date, DateTimeOffset.FromUnixTimeMilliseconds(Saved.timestampOfLastDailyReward).UtcDateTime.Date);

            Press("Capsule1");
            OpenCapsule();
            // The second capsule stays locked until the video between capsules is watched.
            Assert.Equal("error: InvalidOperationException: Capsule2 is not interactable", Do("press Capsule2"));
            Press("Video");
            Press("Capsule2");
            OpenCapsule();
            Press("Video");
            Press("Capsule3");
            OpenCapsule();
            Assert.True(Saved.gems >= 100);
            RunSeconds(1);
            Assert.Null(Find<DailyRewardPopup>());

            Press("CollectionButton");
            RunSeconds(1);
            Do("CollectionScreen BackButtonAction");
            RunSeconds(1);
            // Once the reward is claimed, the button stays hidden after the menu is shown again.
            Assert.False(Find<MainScreen>().transform.Find("DailyRewardButton").gameObject.activeSelf);
        }

        private static void Select(int character) =>
            UnityEngine.Object.FindObjectsOfType<CharacterButton>().First(b => b.LinkedCharacter?.Identifier == character).CallEvent();

        /// <summary>
        /// Answers null for a hero that is not unlocked.
        /// </summary>
        private static PersistentCharacterData Hero(PersistentData data, int id) => data.unlockedCharacters.FirstOrDefault(c => c.identifier == id);

        /// <summary>
        /// Milliseconds until training ends, over 60,000; for example, 7,200,000 ms gives 120
        /// minutes.
        /// </summary>
        private static double MinutesLeft => (Data.timestampToCompleteTraining - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 60000.0;

        [Fact]
        public void GymTrainsTwoHoursSkipsByVideoOrGemsAndTheMenuGrantsTheExperience()
        {
            MainMenu(gems: 400);
            Press("TrainingButton");
            RunSeconds(60);
            Press("TrainButton");
            RunSeconds(1);
            Assert.Equal("", Do("CharacterTrainScreen TrainButtonAction"));   // nothing picked yet: ignored
            Select(1);
            Do("CharacterTrainScreen TrainButtonAction");
            RunSeconds(2.5f);
            Assert.Equal(1, Saved.trainingCharacterIdentifier);
            // 2.5 seconds after training starts, the time left is just under 120 minutes.
            Assert.InRange(MinutesLeft, 119.5, 120);
            // The gym's countdown runs from the time it got as it was shown again, not from its first show.
            Assert.StartsWith("01:59:5", Find<GymScreen>().GetComponentsInChildren<TextMeshProUGUI>().First(t => t.name == "TrainingTime").text);

            Press("TrainButton");
            Assert.NotNull(Find<TrainingOccupiedPopup>());
            Press("acceptButton");

            Press("FastForwardButton");
            // With 400 gems, the full skip cannot be tapped.
            Assert.Equal("error: InvalidOperationException: SkipFull is not interactable", Do("press SkipFull"));
            Press("SkipPartial");
            // The partial skip takes 30 minutes off: 120 → 90.
            Assert.InRange(MinutesLeft, 89.5, 90);
            RunSeconds(1);

            Data.gems = 600;
            Press("FastForwardButton");
            Press("SkipFull");
            // 600 − 500 = 100, so the full skip cost 500 gems.
            Assert.Equal(100, Saved.gems);
            // The completion time now lies about 54 minutes in the past.
            Assert.InRange(MinutesLeft, -54.5, -54);

            RunSeconds(4.5f);
            Assert.Contains("finished training and gained 1000 experience points", Screen());
            // The finished training clears the identifier to −1 and adds 1000 experience to hero
            // 1.
            Assert.Equal((-1, 1000), (Data.trainingCharacterIdentifier, Hero(Data, 1).experiencePoints));
            Press("acceptButton");
            RunSeconds(1);
            Assert.NotNull(Find<LevelUpPopup>());
            // 1000 experience is past the 500 needed for level 1, and the saved level shows the
            // promotion.
            Assert.Equal(1, Hero(Saved, 1).level);
        }

        // A download that ends after another pick leaves the picked character's model shown (collection, training, practice).
        [Theory]
        [InlineData("CollectionButton", null)]
        [InlineData("TrainingButton", "TrainButton")]
        [InlineData("TrainingButton", "PracticeButton")]
        public void ALateDownloadLeavesThePickedCharactersModel(string menuButton, string gymButton)
        {
            MainMenu(gems: 0);
            Press(menuButton);
            RunSeconds(1);
            if (gymButton != null) { Press(gymButton); RunSeconds(1); }
            Select(17);
            RunFrames(5);
            // Character 1's model is requested and still downloading when 17 is picked again.
            Select(1);    // not downloaded yet
            Select(17);
            RunFrames(5);
            // The model under the object tagged "Respawn" must be 17's, CaptainDawn, not the one
            // whose download ended later.
            Assert.Equal("CaptainDawn", GameObject.FindGameObjectWithTag("Respawn").transform.GetChild(0).name.Replace("(Clone)", ""));
        }

        [Fact]
        public void CollectionShowsProfilesAndUnlocksAHeroForGemsOrAPaidPurchase()
        {
            MainMenu(gems: 700);
            Press("CollectionButton");
            RunSeconds(1);
            Select(1);
            string owned = Screen();
            Assert.Contains("Level: Level 0 / Experience: 0 / To next level: 500", owned);
            Assert.Matches("Description: .+", owned);

            Select(2);
            Assert.Contains("Level: Not obtained yet", Screen());
            Press("UnlockButton");
            // 700 gems cannot pay for this hero, so GemBuy is locked.
            Assert.Equal("error: InvalidOperationException: GemBuy is not interactable", Do("press GemBuy"));
            // The unpaid real-money purchase must not add hero 2.
            Press("RealBuy");
            Press("Close");
            RunSeconds(1);
            Assert.Null(Hero(Data, 2));

            Data.gems = 800;
            Press("UnlockButton");
            Press("GemBuy");
            RunSeconds(1);
            Assert.NotNull(Hero(Saved, 2));
            // 800 − 50 = 750 gems paid for hero 2.
            Assert.Equal(50, Saved.gems);
            Assert.Contains("Level: Level 0", Screen());

            Select(3);
            Press("UnlockButton");
            // Paid this time, the purchase adds hero 3 and sets realPurchaseMade.
            Paying(() => Press("RealBuy"));
            RunSeconds(1.6f);
            Assert.Null(Find<CharacterUnlockPopup>());
            Assert.True(Hero(Saved, 3) != null && Saved.realPurchaseMade);
        }

        [Fact]
        public void RateMeTakesStarsOnce_AndTheMenuWithoutNetworkAsksToRetry()
        {
            LoadScene("MainMenu");
            // 301 seconds of play run before the splash is left, and the rate-me popup is up after
            // it.
            RunSeconds(301);
            Press("TapToStart");
            RunSeconds(1);
            Press("Star3");
            // Star3 lights the first three star images and leaves the other two off.
            Assert.Equal("StarOn StarOn StarOn StarOff StarOff",
                string.Join(" ", Find<RateMePopup>().GetComponentsInChildren<UnityEngine.UI.Image>().Select(i => i.sprite.name)));
            // Three stars open no store page.
            Assert.DoesNotContain("open url", ConsoleOf(() => Press("Accept")));
            // RateMeShown set to 1 keeps the popup from showing again on the next OnShow.
            Assert.Equal(1, PlayerPrefs.GetInt("RateMeShown"));
            Do("MainScreen OnShow");
            RunSeconds(1);
            Assert.Null(Find<RateMePopup>());

            Singleton<PopupManager>.Instance.ShowPopup<RateMePopup>();
            Press("Star5");
            // Five stars open a URL.
            Assert.Contains("open url", ConsoleOf(() => Press("Accept")));

            // With no network, Retry keeps the internet check popup up; once the network is
            // reachable, Retry closes it.
            Application.TestReachability = NetworkReachability.NotReachable;
            LoadScene("MainMenu");
            Press("Retry");
            RunSeconds(0.6f);
            Assert.NotNull(Find<InternetCheckPopup>());
            Application.TestReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Press("Retry");
            RunSeconds(0.6f);
            Assert.Null(Find<InternetCheckPopup>());
        }
    }
}
