// Builds the persistent "GameManager" prefab: the GameManager with one child a manager, the data sets loaded from Resources.
using System.Linq;
using UnityEngine;

namespace Player.Prefabs
{
    public static class GameManagerPrefab
    {
        /// <summary>
        /// Used both as the key Build is registered under and as the name of the root object it
        /// creates.
        /// </summary>
        public const string Name = "GameManager";

        /// <summary>The story chapters, ids 1 to 6, as built by StoryChapterPrefab.</summary>
        public const int ChapterCount = 6;

        /// <summary>
        /// Registers the Build method itself under Name, so nothing is built until the engine asks
        /// for this prefab.
        /// </summary>
        public static void Register() => Engine.RegisterPrefab(Name, Build);

        public static GameObject Build()
        {
            GameObject root = B.Object(Name);
            B.Add<GameManager>(root);

            GameObject ads = B.Object("AdsManager", root);
            // AdsManager and the component added next share the one "AdsManager" object, and each
            // gets its own placement names.
            B.Add<AdsManager>(ads,
                ("androidGameId", "1000001"), ("iosGameId", "1000002"),
                ("videoPlacementName", "video"), ("rewardedVideoPlacementName", "rewardedVideo"));
            B.Add<TapjoyAdapter>(ads,
                ("offerWallPlacementName", "OfferWall"), ("rewardedVideoPlacementName", "RewardedVideo"),
                ("skippableVideoPlacementName", "SkippableVideo"));

            B.Child<DynamicAssetManager>(root, "DynamicAssetManager");
            B.Child<BattleStatsManager>(root, "BattleStatsManager");
            // Resources.Load answers null when no "CharacterSet" asset exists, and that null is
            // then what characterSet receives; the same holds for stageSet below.
            B.Child<CharacterManager>(root, "CharacterManager", ("characterSet", Resources.Load<CharacterSet>("CharacterSet")));
            B.Child<StageManager>(root, "StageManager", ("stageSet", Resources.Load<StageSet>("StageSet")));
            B.Child<FightManager>(root, "FightManager");
            // GameClient goes onto the object of the discovery component created under
            // "GameClient", so the two sit side by side; GameHost gets the same pairing on the
            // next line.
            B.Add<GameClient>(B.Child<CustomNetworkDiscovery>(root, "GameClient").gameObject);
            B.Add<GameHost>(B.Child<CustomNetworkDiscovery>(root, "GameHost").gameObject);
            // Tries chapter ids 1 to ChapterCount in order and drops any whose prefab fails to
            // load, so the array keeps the id order but may hold fewer than six; for example, with
            // Chapter3 missing it holds chapters 1, 2, 4, 5 and 6.
            B.Child<StoryModeManager>(root, "StoryModeManager", ("storyChapterPrefabs",
                Enumerable.Range(1, ChapterCount).Select(id => Resources.Load<GameObject>(StoryChapterPrefab.Path(id)))
                    .Where(go => go != null).Select(go => go.GetComponent<StoryChapter>()).ToArray()));
            B.Child<SurvivalModeManager>(root, "SurvivalModeManager");
            B.Child<TimeManager>(root, "TimeManager");
            // Only one realtime resource is defined, "Energy": it starts at 10, which equals its
            // chargableMaximum, while obtainableMaximum allows it to reach 25.
            B.Child<RealtimeResourceManager>(root, "RealtimeResourceManager", ("savingInterval", 15), ("resourceList", new[]
            {
                B.Set(new RealtimeResource(), ("name", "Energy"), ("currentValue", 10), ("secondsToCharge", 600),
                    ("chargeInterval", 600), ("chargableMaximum", 10), ("obtainableMaximum", 25)),
            }));
            // This runs after every child and field above is set, so it sees the finished
            // hierarchy.
            B.FillPlaceholders(root);
            return root;
        }
    }
}
