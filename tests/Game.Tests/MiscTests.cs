using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ControlFreak2;
using Extensions.System;
using Extensions.UnityEngine;
using Game.Tests.Infrastructure;
using Player;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Debug = UnityEngine.Debug;

namespace Game.Tests
{
    /// <summary>Issue 9: the remaining jobs, and the rules they rest on.</summary>
    public class MiscTests : GameTest
    {
        private static GameManager Game => Singleton<GameManager>.Instance;

        // Job 1: back in the menu after 600 s of play a guest is asked to connect; the richer save, the account's or the device's, wins; a broken one fails.
        [Fact]
        public void GuestIsAskedToConnect_TheRicherSaveIsKept_AndAFailureIsShown()
        {
            PlayerPrefs.SetInt(Preloader.authModeKey, 0);
            var cloud = new PersistentData { unlockedCharacters = Enumerable.Range(0, 6).Select(id => new PersistentCharacterData(id)).ToArray() };
            UM_GameServiceManager.Instance.SaveCloudData("PersistentData", JsonUtility.ToJson(cloud));
            LoadScene("MainMenu");
            RunSeconds(601);
            Assert.DoesNotContain("YesNoPopup", Screen());
            LoadScene("MainMenu");
            RunFrames(1);
            Assert.Contains("Keep your progress", Screen());
            Do("YesNoPopup AcceptButtonAction");
            Assert.Contains("Connecting.", Screen());
            RunSeconds(1);
            Assert.Contains("Your progress is now saved to your account.", Screen());
            Assert.Equal(6, Game.PersistentData.unlockedCharacters.Length);
            Assert.Equal(1, PlayerPrefs.GetInt(Preloader.authModeKey));

            // Now the device's save is the richer: it stays in use and goes up to the account.
            cloud.unlockedCharacters = cloud.unlockedCharacters.Take(1).ToArray();
            UM_GameServiceManager.Instance.SaveCloudData("PersistentData", JsonUtility.ToJson(cloud));
            Do("SwitchToAuthManager Switch");
            RunSeconds(1);
            Assert.Equal(6, Game.PersistentData.unlockedCharacters.Length);
            Assert.Equal(6, JsonUtility.FromJson<PersistentData>(UM_GameServiceManager.Instance.LoadCloudData("PersistentData")).unlockedCharacters.Length);

            UM_GameServiceManager.Instance.SaveCloudData("PersistentData", "{ broken");
            Do("SwitchToAuthManager Switch");
            RunSeconds(1);
            Assert.Contains("Could not connect.", Screen());
        }

        // Job 2, and its rules: a file:// bundle is downloaded once into the cache (named by its address), then read from there;
        // a missing bundle (a cache miss that cannot download) or asset fails the fight preparation with the load error;
        // another character's download does not end the preparation's wait.
        [Fact]
        public void BundleDefinitionsPrepareTheFightFromTheCache_AndAMissingBundleOrAssetFailsIt()
        {
            string bundle = Path.Combine(DataDir, "heroes.bundle"), uri = new Uri(bundle).AbsoluteUri;
            File.WriteAllText(bundle, "{\"Blaze\": {\"characterPrefab\": \"Models/Nova\"}}");
            var outcomes = new List<string>();
            Game.FightManager.OnFightPreparationReady += () => outcomes.Add("ready");
            Game.FightManager.OnFightPreparationFail += outcomes.Add;
            BundlePath(0, uri, "Blaze");
            BundlePath(2, uri + ".missing", "Titan");
            BundlePath(3, uri, "ShadowFox");

            Assert.Equal("ready", Fight(0, outcomes));
            Assert.Equal("Nova", Game.CharacterManager.GetCharacter(0).CharacterDefinition.characterPrefab.name);   // the bundle's
            Assert.True(File.Exists(Path.Combine(DataDir, "cache", uri.SHA256AsString())));
            File.Delete(bundle);
            Assert.EndsWith("'ShadowFox' from bundle at uri '" + uri + "' was not loaded. Error message: The asset was not found inside the bundle.", Fight(3, outcomes));
            Assert.StartsWith("One of the characters was not loaded. Unable to download character definition. [DynamicAssetManager] The asset 'Titan'", Fight(2, outcomes));
            Assert.Single(Directory.GetFiles(Path.Combine(DataDir, "cache")));

            // The fight waits for its own character from a server that has not answered yet, not for another download.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            BundlePath(4, "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/heroes.bundle", "Volt");
            int count = outcomes.Count;
            Game.FightManager.RequestFight(4, 1, 0);
            Game.CharacterManager.RetrieveFullCharacter(5);
            RunFrames(10);
            server.Stop();
            RunUntil(() => outcomes.Count > count);
            Assert.StartsWith("One of the characters was not loaded. Unable to download character definition. [DynamicAssetManager] The asset 'Volt'", outcomes[count]);

            // A Resources request takes the asset of the asked type: an image's sprite.
            UnityEngine.Object loaded = null;
            Game.DynamicAssetManager.OnAssetLoadSuccess += (id, asset) => loaded = asset;
            Game.DynamicAssetManager.LoadAssetFromResourcesAsync<Sprite>("Portraits/Blank");
            RunFrames(2);
            Assert.IsType<Sprite>(loaded);
        }

        // Job 2: BundleDownloader loads every character and stage definition in turn, with its progress, or stops at a failure.
        [Fact]
        public void BundleDownloaderLoadsEveryDefinition_OrFails()
        {
            BundleDownloader downloader = new GameObject("BundleDownloader").AddComponent<BundleDownloader>();
            int successes = 0, failures = 0;
            downloader.OnLoadSuccess += () => successes++;
            downloader.OnLoadFail += () => failures++;
            downloader.StartLoad();
            RunUntil(() => downloader.IsDone);
            Assert.Equal(("100%", false, 1, 0), (downloader.Percentage, downloader.IsFail, successes, failures));

            BundlePath(5, new Uri(Path.Combine(DataDir, "missing.bundle")).AbsoluteUri, "Granite");
            downloader.StartLoad();
            RunUntil(() => downloader.IsDone);
            Assert.Equal((true, 1, 1), (downloader.IsFail, successes, failures));
        }

        // Job 3, and its rules: a charge every interval up to the chargeable maximum, saved with its time, and time away credited at the next start.
        [Fact]
        public void RealtimeResourcesChargeUpToTheirCap_AndAreCreditedForTimeAway()
        {
            RealtimeResourceManager manager = Game.GetComponentInChildren<RealtimeResourceManager>();
            B.Set(manager.GetResource("Energy"), ("currentValue", 8), ("secondsToCharge", 100));
            Assert.Equal("1:40", manager.GetChargingTimeText("Energy"));
            PlayerPrefs.SetString("RealtimeResourceManager.LastValidTimestamp", "0");
            RunSeconds(105);   // a tick a second (the first frame after each second)
            Assert.Equal(9, manager.GetCurrentValue("Energy"));
            Assert.InRange(manager.GetChargingTimeSeconds("Energy"), 594, 599);
            Assert.InRange(DateTime.Now.ToUnixSeconds() - long.Parse(PlayerPrefs.GetString("RealtimeResourceManager.LastValidTimestamp")), 0, 1);   // saved with its time every 15 s
            B.Set(manager.GetResource("Energy"), ("secondsToCharge", 10));
            RunSeconds(15);
            Assert.Equal((10, ""), (manager.GetCurrentValue("Energy"), manager.GetChargingTimeText("Energy")));   // full: no charging

            // Saved with its time as the game ends, 1300 s of play after the last save: a start at once credits no more.
            B.Set(manager.GetResource("Energy"), ("currentValue", 6), ("secondsToCharge", 50));
            PlayerPrefs.SetString("RealtimeResourceManager.LastValidTimestamp", (DateTime.Now.ToUnixSeconds() - 1300).ToString());
            Runner.Reset();
            manager = Game.GetComponentInChildren<RealtimeResourceManager>();
            Assert.Equal(6, manager.GetCurrentValue("Energy"));
            Assert.InRange(manager.GetChargingTimeSeconds("Energy"), 47, 49);
            // The next start, 1300 s later, counts on from that countdown: three charges, and 549 s to the fourth.
            Runner.Reset();
            PlayerPrefs.SetString("RealtimeResourceManager.LastValidTimestamp", (DateTime.Now.ToUnixSeconds() - 1300).ToString());
            manager = Game.GetComponentInChildren<RealtimeResourceManager>();
            Assert.Equal(9, manager.GetCurrentValue("Energy"));
            Assert.InRange(manager.GetChargingTimeSeconds("Energy"), 546, 549);
            // Rewards past the chargeable maximum are kept over a restart.
            B.Set(manager.GetResource("Energy"), ("currentValue", 12));
            Runner.Reset();
            Assert.Equal(12, Game.GetComponentInChildren<RealtimeResourceManager>().GetCurrentValue("Energy"));
        }

        // Job 4: the time request answers from the local-time fallback, OnTimeRetrieved first, then the callback.
        [Fact]
        public void TimeRequestAnswersWithLocalTime_ThroughTheEventAndTheCallback()
        {
            var answers = new List<string>();
            Game.TimeManager.OnTimeRetrieved += result => answers.Add("event");
            Game.TimeManager.RequestTimeWithCallback(result => answers.Add(result.IsFromNetwork + " " + (DateTime.UtcNow - result.AsDateTime).TotalSeconds.ToString("0")));
            RunSeconds(0.5f);
            Assert.Equal(new[] { "event", "False 0" }, answers);
        }

        // Job 5: a screenshot of the screen's size (in the pictures folder), deleting the data, and quitting.
        [Fact]
        public void GameManagerTakesAScreenshotDeletesTheDataAndQuits()
        {
            string home = Environment.GetEnvironmentVariable("HOME"), pictures = Directory.CreateDirectory(Path.Combine(DataDir, "Pictures")).FullName;
            Environment.SetEnvironmentVariable("HOME", DataDir);
            try
            {
                Assert.NotNull(Game);
                Assert.Equal("", Do("GameManager TakeScreenshot"));
                RunFrames(1);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
            Assert.Single(Directory.GetFiles(pictures, "Screenshot 1920x1080 *.png"));

            PlayerPrefs.SetInt("Something", 1);
            Do("GameManager DeleteData");
            Assert.False(PlayerPrefs.HasKey("Something"));
            Do("GameManager ExitApplication");
            Assert.True(Engine.QuitRequested);
        }

        // Job 6: the testing scene: two characters and a stage picked (a failed download lets the stage be pressed again),
        // then the fight scene by index 2; join picks one, and its stage is loaded.
        [Fact]
        public void TestingSelectionPicksCharactersAndStage_ThenTheFightStarts()
        {
            LoadScene("TestingSelection");
            Do("press Normal");
            RunFrames(1);
            Do("CharacterButton#0 CallEvent");
            Do("CharacterButton#4 CallEvent");
            RunFrames(1);
            Assert.Contains("Stage1: neon rooftop", Screen());
            string missing = new Uri(Path.Combine(DataDir, "missing.bundle")).AbsoluteUri;
            ResourcePath volt = Game.CharacterManager.GetCharacter(4).DefinitionPath.androidResourcePath;
            BundlePath(4, missing, "Volt");
            Do("press Stage1");
            RunUntil(() => GameObject.Find("Stage1").GetComponent<Button>().interactable);
            Game.CharacterManager.GetCharacter(4).DefinitionPath.androidResourcePath = volt;
            GameStage stage = Game.StageManager.GetGameStage(1);
            ResourcePath rooftop = stage.DefinitionPath.androidResourcePath;
            stage.DefinitionPath.androidResourcePath = new ResourcePath(ResourceLocation.AssetBundle, missing, "NeonRooftop");
            Do("press Stage1");
            RunUntil(() => GameObject.Find("Stage1").GetComponent<Button>().interactable);
            stage.DefinitionPath.androidResourcePath = rooftop;
            Assert.Equal("", Do("press Stage1"));
            RunFrames(20);
            Assert.Equal("UFETrainingRoom", ActiveScene);
            Assert.Equal("NeonRooftop", Game.FightManager.stageDefinition.name);
            Assert.Contains("Player2Name: " + Game.FightManager.FoeGameCharacter.Name, Screen());

            LoadScene("TestingSelection");
            Do("press Join");
            RunFrames(1);
            Assert.True(Find<Toggle>().isOn);
            Assert.Null(GameObject.Find("PlayerTwo"));
            Do("CharacterButton#7 CallEvent");
            RunFrames(1);
            Assert.Contains("Stage0: infinity arena", Screen());
            Assert.Equal((PlayMode.Online, false), (Game.gameMode, Game.isNetworkHost));
            Do("press Stage2");
            RunFrames(5);
            Assert.Equal("VolcanoPit", Game.FightManager.stageDefinition.name);
        }

        // Job 6: CustomHost and CustomClient (placed nowhere the player builds), over loopback: the client finds the host's broadcast
        // (its fighter), both load the other's fighter into UFE's second slot, the host answers "Ready", the client joins.
        [Fact]
        public void CustomHostAndClientExchangeFighters()
        {
            GlobalInfo config = ScriptableObject.CreateInstance<GlobalInfo>();
            config.characters = new[] { ScriptableObject.CreateInstance<CharacterInfo>(), ScriptableObject.CreateInstance<CharacterInfo>() };
            UFE.Initialize(config);
            var outcomes = new List<string>();
            Game.FightManager.OnFightPreparationReady += () => outcomes.Add("ready");
            Fight(1, outcomes);
            CustomClient client = Peer<CustomClient>("0");
            Peer<CustomHost>("3");
            FieldInfo ready = typeof(CustomClient).GetField("hostIsReady", BindingFlags.NonPublic | BindingFlags.Instance);
            RunUntil(() => (bool)ready.GetValue(client));
            Assert.NotNull(config.characters[1].characterPrefab);
            Assert.Equal(GameMode.NetworkGame, UFE.gameMode);
        }

        // Job 6: a host whose fighter the client does not have is let go, and advertises again; the client listens no more.
        [Fact]
        public void CustomClientLetsGoOfAHostWithAnUnknownFighter()
        {
            CustomClient client = Peer<CustomClient>("0");
            CustomNetworkDiscovery hostDiscovery = Peer<CustomHost>("x").GetComponent<CustomNetworkDiscovery>();
            RunUntil(() => !client.GetComponent<CustomNetworkDiscovery>().running);
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(5);
                RunFrames(1);
            }
            Assert.True(hostDiscovery.running);
        }

        // Job 7: the debug overlays the testing scene makes from their prefabs, and GymChecker's label.
        [Fact]
        public void DebugOverlaysShowTheFrameRateTheLastLogLinesAndTheTrainingEnd()
        {
            LoadScene("TestingSelection");
            Game.PersistentData.timestampToCompleteTraining = 1234567;
            for (int i = 1; i <= 10; i++) Debug.Log("line " + i);
            RunSeconds(2);
            string screen = Screen();
            Assert.Contains("FPS: FPS: 30.00", screen);
            Assert.Contains("GymChecker: 1234567", screen);
            Assert.Contains("Log: line 3 /  / Log: line 4", screen);   // the last 8
            Assert.DoesNotContain("line 2 /", screen);
        }

        // Job 8: the small behaviours, each on an object of a small scene, over frames.
        [Fact]
        public void SmallBehavioursMoveWhatTheyShould()
        {
            Transform rotate = Place<AutoRotate>(("revolutionsPerSecond", new Vector3(0, 0.25f, 0))).transform;
            Transform oscillate = Place<AutoOscillate>(("axis", TransformAxis.Z), ("amplitude", 10f), ("frequency", Mathf.PI)).transform;
            Transform sine = Place<AutoPositionSine>(("axis", TransformAxis.Y), ("amplitude", 2f), ("frequency", Mathf.PI), ("centerPosition", 1f)).transform;
            Transform perlin = Place<AutoPerlinPosition>(("amplitude", 3f)).transform;
            Transform noise = Place<NoisePosition>(("submovementAmplitude", 0.5f)).transform;
            RectTransform fixer = (RectTransform)Place<PositionFixer>().transform;
            fixer.sizeDelta = new Vector2(float.NaN, 1);
            fixer.anchoredPosition3D = new Vector3(float.NaN, 0, 0);
            CFX_AutoStopLoopedEffect effect = Place<CFX_AutoStopLoopedEffect>(("effectDuration", 1f));
            CFX_Demo_Translate translate = effect.gameObject.AddComponent<CFX_Demo_Translate>();
            GameObject apple = Place<ShowInAppleDevices>().gameObject;

            var positions = new HashSet<Vector3>();
            for (int i = 0; i < 15; i++)
            {
                RunFrames(1);
                positions.Add(noise.localPosition);
                Assert.InRange(noise.localPosition.magnitude, 0, 0.5f);
                Assert.InRange(perlin.position.x, 0, 3);
            }
            Assert.True(positions.Count > 10 && positions.All(p => p.z == 0));
            Assert.Equal(45f, rotate.eulerAngles.y, 1);          // 0.25 turns a second, for 0.5 s
            Assert.Equal(10f, oscillate.eulerAngles.z, 1);       // 10 sin(pi * 0.5)
            Assert.Equal(3f, sine.position.y, 2);                // 1 + 2 sin(pi * 0.5)
            Assert.Equal((new Vector2(2544, 0), Vector3.zero), (fixer.sizeDelta, fixer.anchoredPosition3D));
            Assert.False(apple.activeSelf);
            Assert.True(effect.GetComponent<ParticleSystem>().isPlaying && translate.enabled);
            RunSeconds(0.6f);
            Assert.False(effect.GetComponent<ParticleSystem>().isPlaying || translate.enabled);

            ChildEnabler stars = Place<ChildEnabler>();
            for (int i = 0; i < 4; i++) new GameObject("Star" + i).transform.SetParent(stars.transform, false);
            stars.SetEnabledChildCount(2);
            Assert.Equal(new[] { true, true, false, false }, stars.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));

            TouchButtonSpriteAnimator button = new GameObject("Button").AddComponent<TouchButtonSpriteAnimator>();
            Place<ControlFreakButtonAdapter>(("buttonAnimator", button)).ButtonEnabled = false;
            Color[] colors = (Color[])typeof(TouchButtonSpriteAnimator).GetField("stateColors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(button);
            Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 0.25f), colors[0]);
        }

        // Job 8: the pages of a CanvasGroupSwitcher (the shop's) cross-fade.
        [Fact]
        public void CanvasGroupSwitcherCrossFadesItsPages()
        {
            GameObject pages = new GameObject("Pages");
            pages.SetActive(false);
            CanvasGroup[] groups = Enumerable.Range(0, 3).Select(i => B.Child<CanvasGroup>(pages, "Page" + i)).ToArray();
            CanvasGroupSwitcher switcher = pages.AddComponent<CanvasGroupSwitcher>();
            var switched = new List<int>();
            pages.SetActive(true);
            switcher.OnCanvasGroupSwitched += switched.Add;
            Assert.Equal(new[] { 1f, 0f, 0f }, groups.Select(g => g.alpha));

            switcher.SwitchToCanvasGroup(2, 0.5f);
            RunSeconds(0.25f);
            Assert.InRange(groups[2].alpha, 0.3f, 0.7f);
            Assert.False(groups[2].interactable || groups[0].interactable);
            RunSeconds(0.5f);
            Assert.Equal(new[] { 0f, 0f, 1f }, groups.Select(g => g.alpha));
            Assert.Equal((true, 2, "2"), (groups[2].interactable, switcher.ActiveIndex, string.Join(",", switched)));

            // A switch asked for while a crossfade runs is made at once, and the crossfade does not undo it.
            switcher.SwitchToCanvasGroup(0, 0.5f);
            RunSeconds(0.25f);
            switcher.SwitchToCanvasGroup(1, 0.5f);
            RunSeconds(0.5f);
            Assert.Equal(new[] { 0f, 1f, 0f }, groups.Select(g => g.alpha));
            Assert.Equal((true, 1), (groups[1].interactable, switcher.ActiveIndex));
        }

        // Job 9: CSV quoting and rows.
        [Fact]
        public void CsvSplitsRowsAndKeepsQuotedCommas()
        {
            CsvData csv = new CsvData("Key,en\nA,\"one, two\",x\n\n\"q\",\"a,b,c\"");
            Assert.Equal(4, csv.Count);
            Assert.Equal(new[] { "A", "one, two", "x" }, csv[1]);
            Assert.Equal(new[] { "" }, csv[2]);
            Assert.Equal(new[] { "q", "a,b,c" }, csv[3]);
            Assert.Equal(new[] { "a", "b" }, new CsvRow("a;b", ';'));
            Assert.Equal(new[] { "a", ",b", "c" }, new CsvRow("a,\",b\",c"));
        }

        // Job 9: the vector, array and animator extensions, and the [Prefab] attribute a singleton is made from.
        [Fact]
        public void LibraryExtensionsAndAttributes()
        {
            Assert.Equal(new Vector2(1, -1), new Vector2(3, -4).ClampComponents(1, -1));
            Vector2 turned = new Vector2(1, 0).Rotate(90);
            Assert.Equal((0f, 1f), ((float)Math.Round(turned.x, 4), (float)Math.Round(turned.y, 4)));
            Assert.Equal(new Vector3(0, 2, 0), new Vector3(3, 2, 0).RejectTo(Vector3.right));

            int[] numbers = { 1 };
            ArrayUtil.Append(ref numbers, 2);
            Assert.Equal(new[] { 1, 2 }, numbers);
            Assert.Equal("hé", new byte[] { 0x68, 0xC3, 0xA9 }.ToString(StringExtensions.EncodingTypes.UTF8));
            Assert.Equal("hé", new byte[] { 0x68, 0, 0xE9, 0 }.ToUnicodeString());

            Animator animator = new GameObject("Back").AddComponent<Animator>();
            animator.SetTrigger("Open");
            animator.SetBool("Shown", true);
            Assert.True(animator.HasParameter("Open") && animator.HasBool("Shown") && !animator.HasBool("Open"));

            LogManager log = Singleton<LogManager>.Instance;
            Assert.Equal("LogManager", log.gameObject.name);
            Assert.NotNull(log.GetComponentInChildren<Text>());
        }

        // Job 10: Tapjoy's scene hooks, and the ads adapter initialized by the ads manager through the ads stand-in.
        [Fact]
        public void TapjoyInitializesThroughTheAdsManager()
        {
            Place<TapjoyUnity.Internal.TapjoyUnityInit>();
            Assert.Equal(1, TapjoyUnity.Internal.UnityCompat.UnityDependency.sceneCount());

            TapjoyAdapter tapjoy = Game.GetComponentInChildren<TapjoyAdapter>();
            string reward = null;
            tapjoy.OnRewardObtain += id => reward = id;
            Game.AdsManager.Initialize();
            RunFrames(10);
            Assert.True(tapjoy.IsInitialized && Tapjoy.IsConnected && tapjoy.IsRewardedVideoReady);
            tapjoy.ShowRewardedVideo("dailyreward");
            RunFrames(1);
            Assert.Equal("dailyreward", reward);
        }

        // Frames in real time until the condition holds (the downloads and the network answer on other threads).
        private void RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(2);
                RunFrames(1);
            }
            Assert.True(done());
        }

        private string Fight(int character, List<string> outcomes)
        {
            int count = outcomes.Count;
            Game.FightManager.RequestFight(character, 1, 0);
            RunUntil(() => outcomes.Count > count);
            return outcomes.Last();
        }

        private static void BundlePath(int character, string uri, string asset) =>
            Game.CharacterManager.GetCharacter(character).DefinitionPath.androidResourcePath = new ResourcePath(ResourceLocation.AssetBundle, uri, asset);

        private static T Peer<T>(string fighter) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.AddComponent<CustomNetworkDiscovery>().broadcastData = fighter;
            T peer = go.AddComponent<T>();
            go.SetActive(true);
            return peer;
        }

        // A component on a new object of the scene, its fields set before its Awake, as a scene holds it.
        private static T Place<T>(params (string, object)[] fields) where T : Component
        {
            GameObject go = B.Object(typeof(T).Name);
            go.SetActive(false);
            T component = B.Add<T>(go, fields);
            go.SetActive(true);
            return component;
        }
    }
}
