/*
 * Calls the game's own helpers directly, without going through menus. One test covers the
 * localization table: lookups in the current and a named language, formatting, missing keys, and
 * the language change event. Another draws from each reward capsule generator fifty times and
 * checks the kinds and amounts it yields. A third covers the list extension methods, including a
 * Select that filters, Find and RandomItem returning the default, and AddIfNotNull skipping
 * destroyed Unity objects.
 */
using System.Collections.Generic;
using System.Linq;
using Extensions.System.Colections;
using Game.Tests.Infrastructure;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of the game's own code that the jobs rest on (issue 3).</summary>
    public class OwnCodeTests : GameTest
    {
        [Fact]
        public void LocalizationReadsTheTableInBothLanguages_AndSwitchesLanguage()
        {
            var changes = new List<string>();
            // The list records every language change event, so the test can count how many fired.
            Localization.OnLanguageChanged += changes.Add;
            Assert.Equal("Defeat", Localization.GetString("VersusMode.Title.Lose"));
            Assert.Equal("Derrota", Localization.GetString("es", "VersusMode.Title.Lose"));
            // A missing key comes back as the key itself, while HasString reports that it is
            // absent.
            Assert.Equal("No.Such.Key", Localization.GetString("No.Such.Key"));
            Assert.False(Localization.HasString("No.Such.Key"));
            // Quoted cells keep their commas; {n} are filled; \n stays for the callers' UnescapeBasic.
            Assert.StartsWith("Nobody knows where this fighter came from, but", Localization.GetString("Profile.Generic.Story"));
            Assert.Equal("This costs 5 gems and you have 2.", Localization.GetStringFormatted("Popup.PurchaseNoMoney.Caption", 5, 2));
            // The arguments 3 and 4 fill the two placeholders; the backslash-n stays as two
            // literal characters.
            Assert.Equal("Golpes\\nTú: 3   Rival: 4", Localization.GetStringFormatted("es", "BattleStats.Hits", 3, 4));

            // The same language is set twice, but the check at the end expects a single event, so
            // setting an unchanged language raises none.
            Localization.CurrentLanguage = "es";
            Localization.CurrentLanguage = "es";
            // The handler is removed because OnLanguageChanged is static and would otherwise keep
            // this test's list alive afterwards.
            Localization.OnLanguageChanged -= changes.Add;
            // After the switch, the one-argument GetString reads the Spanish column.
            Assert.Equal("Sí", Localization.GetString("UI.Button.Yes"));
            Assert.True(Localization.HasString("UI.Button.Yes"));
            Assert.Equal(new[] { "es" }, changes);
        }

        [Fact]
        public void CapsuleGeneratorsGiveTheItemsOfTheirKind()
        {
            RewardCapsuleItemType[] items = { RewardCapsuleItemType.EnergyCapsule, RewardCapsuleItemType.HealCpasule, RewardCapsuleItemType.PlutoniumCapsule };
            // The generators draw at random, so fifty rounds make a rule that breaks only on some
            // draws likely to show.
            for (int i = 0; i < 50; i++)
            {
                RewardCapsuleItem[] small = RewardCapsule.GenerateItemCapsule().ToArray();
                Assert.Equal(3, small.Length);
                Assert.All(small, item => Assert.Contains(item.ItemType, items));
                Assert.All(small, item => Assert.InRange(item.ItemAmount, 1, 5));

                RewardCapsuleItem[] regular = RewardCapsule.GenerateRegularHeroCapsule().ToArray();
                RewardCapsuleItem[] special = RewardCapsule.GenerateSpecialHeroCapsule().ToArray();
                Assert.Equal(RewardCapsuleItemType.RandomCharacter, regular[0].ItemType);
                Assert.InRange(regular[0].ItemAmount, 1, 2);
                Assert.Contains(regular[1].ItemType, items);
                Assert.InRange(special[0].ItemAmount, 3, 4);
                Assert.Equal(3, special.Length);

                RewardCapsuleItem daily = RewardCapsule.GenerateDailyRewardCapsule().Single();
                // A daily capsule is either gems in one of four amounts or one of the three item
                // kinds.
                if (daily.ItemType == RewardCapsuleItemType.Gem) Assert.Contains(daily.ItemAmount, new[] { 20, 30, 40, 50 });
                else Assert.Contains(daily.ItemType, items);
                RewardCapsuleItem[] last = RewardCapsule.GenerateDailyRewardCapsuleLast().ToArray();
                Assert.Equal((RewardCapsuleItemType.Gem, 100), (last[0].ItemType, last[0].ItemAmount));
                Assert.Contains(last[1].ItemType, items);
            }
        }

        [Fact]
        public void ListExtensionsFilterPickAndSkipNulls()
        {
            IList<int> numbers = new[] { 5, 2, 8, 3 };
            // This Select takes a predicate and keeps the matching items: from 5, 2, 8, 3 only 5
            // and 8 pass n > 4.
            Assert.Equal(new[] { 5, 8 }, numbers.Select(n => n > 4));
            Assert.Equal(new[] { "5", "2", "8", "3" }, numbers.ConvertItems(n => n.ToString()));
            Assert.Equal(8, numbers.Find(n => n > 5));
            // When no item matches, Find returns default(int), which is 0.
            Assert.Equal(0, numbers.Find(n => n > 9));
            // The valid indexes for four items are 0 to 3, so 3 passes and both 4 and -1 fail.
            Assert.True(numbers.IndexIsValid(3) && !numbers.IndexIsValid(4) && !numbers.IndexIsValid(-1));
            for (int i = 0; i < 20; i++) Assert.Contains(numbers.RandomItem(n => n < 4), new[] { 2, 3 });
            // RandomItem on an empty list returns the default value instead of throwing.
            Assert.Equal(0, new int[0].RandomItem());

            GameObject gone = new GameObject("gone");
            // A destroyed GameObject compares equal to null under Unity's overloaded ==, so
            // AddIfNotNull skips it as well as a real null.
            Object.DestroyImmediate(gone);
            var objects = new List<GameObject>();
            objects.AddIfNotNull(null);
            objects.AddIfNotNull(gone);
            objects.AddIfNotNull(new GameObject("kept"));
            Assert.Equal("kept", objects.Single().name);
        }
    }
}
