using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Extensions.System;

[Prefab("GameManager", true)]
public sealed class GameManager : Singleton<GameManager>
{
    // Shared Managers.
    private PersistentData persistentData;

    // Singleton managers that belong to the game object.
    // These are nullable. Avoid using them directly.
    private AdsManager adsManager;
    private BattleStatsManager battleStatsManager;
    private CharacterManager characterManager;
    private DynamicAssetManager dynamicAssetManager;
    private FightManager fightManager;
    private GameClient gameClient;
    private GameHost gameHost;
    private StageManager stageManager;
    private StoryModeManager storyModeManager;
    private SurvivalModeManager survivalModeManager;
    private TimeManager timeManager;

    /// <summary>
    /// The game screen that main menu will display when entering the game.
    /// </summary>
    public GameScreen mainMenuInitialScreen;

    /// <summary>
    /// The play mode that the game is currently in.
    /// </summary>
    public PlayMode gameMode;

    /// <summary>
    /// Whether or not the current device is the network host.
    /// </summary>
    public bool isNetworkHost;

    // Screen state used to detect changes.
    private float currentAspectRatio;
    private ScreenOrientation currentOrientation;

    /// <summary>
    /// An event that is invoked whenever the screen aspect ratio changes.
    /// </summary>
    public event System.Action<float> OnScreenAspectRatioChanged = (float a) => {};

    /// <summary>
    /// An event that is invoked whenever the screen orientation changes.
    /// </summary>
    public event System.Action<ScreenOrientation> OnScreenOrientationChanged = (ScreenOrientation a) => {};

    /// <summary>
    /// Returns the persistent data. If not set, it returns a default persistent data.
    /// </summary>
    /// <value>The persistent data.</value>
    public PersistentData PersistentData
    {
        get
        {
            // Reading the property never yields null: a missing value is replaced by a fresh
            // default instance, which is then kept and returned on later reads.
            if (Instance.persistentData == null)
            {
                Instance.persistentData = new PersistentData();
            }

            return Instance.persistentData;
        }

        set
        {
            Instance.persistentData = value;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running ads manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public AdsManager AdsManager
    {
        get
        {
            if (Instance.adsManager == null)
            {
                // The lookup runs again on every read while no child component exists, so callers
                // in a loop pay for a hierarchy search each time until one appears.
                Instance.adsManager = Instance.GetComponentInChildren<AdsManager>();
            }

            return Instance.adsManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running battle stats manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public BattleStatsManager BattleStatsManager
    {
        get
        {
            if (Instance.battleStatsManager == null)
            {
                Instance.battleStatsManager = Instance.GetComponentInChildren<BattleStatsManager>();
            }

            return Instance.battleStatsManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running character manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public CharacterManager CharacterManager
    {
        get
        {
            if (Instance.characterManager == null)
            {
                Instance.characterManager = Instance.GetComponentInChildren<CharacterManager>();
            }

            return Instance.characterManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running dynamic asset manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public DynamicAssetManager DynamicAssetManager
    {
        get
        {
            if (Instance.dynamicAssetManager == null)
            {
                Instance.dynamicAssetManager = Instance.GetComponentInChildren<DynamicAssetManager>();
            }

            return Instance.dynamicAssetManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running fights manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public FightManager FightManager
    {
        get
        {
            if (Instance.fightManager == null)
            {
                Instance.fightManager = Instance.GetComponentInChildren<FightManager>();
            }

            return Instance.fightManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running game client.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public GameClient GameClient
    {
        get
        {
            if (Instance.gameClient == null)
            {
                Instance.gameClient = Instance.GetComponentInChildren<GameClient>();
            }

            return Instance.gameClient;
        }
    }
    
    /// <summary>
    /// Gets the reference to the possibly running game host.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public GameHost GameHost
    {
        get
        {
            if (Instance.gameHost == null)
            {
                Instance.gameHost = Instance.GetComponentInChildren<GameHost>();
            }

            return Instance.gameHost;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running stage manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public StageManager StageManager
    {
        get
        {
            if (Instance.stageManager == null)
            {
                Instance.stageManager = Instance.GetComponentInChildren<StageManager>();
            }

            return Instance.stageManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running story mode manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public StoryModeManager StoryModeManager
    {
        get
        {
            if (Instance.storyModeManager == null)
            {
                Instance.storyModeManager = Instance.GetComponentInChildren<StoryModeManager>();
            }

            return Instance.storyModeManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running survival mode manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public SurvivalModeManager SurvivalModeManager
    {
        get
        {
            if (Instance.survivalModeManager == null)
            {
                Instance.survivalModeManager = Instance.GetComponentInChildren<SurvivalModeManager>();
            }

            return Instance.survivalModeManager;
        }
    }

    /// <summary>
    /// Gets the reference to the possibly running time manager.
    /// Returns <c>null</c> if it could not be found. 
    /// </summary>
    public TimeManager TimeManager
    {
        get
        {
            if (Instance.timeManager == null)
            {
                Instance.timeManager = Instance.GetComponentInChildren<TimeManager>();
            }

            return Instance.timeManager;
        }
    }

    // =================================
    // - MonoBehaviour
    // =================================

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // =================================
    // - Methods
    // =================================

    public void TakeScreenshot()
    {
        // Always runs on the singleton instance, so the capture survives even if called through
        // another reference.
        Instance.StartCoroutine(Instance.TakeScreenshotCoroutine());
    }

    public void StartTimeTracking()
    {
        // Each call starts a separate chronometer; calling this twice makes energy tick twice per
        // second and doubles the save requests.
        StartCoroutine(Instance.Chronometer());
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void DeleteData()
    {
        PlayerPrefs.DeleteAll();
    }

    // =================================
    // - Coroutines
    // =================================
    
    IEnumerator TakeScreenshotCoroutine()
	{
		// Reading pixels is only valid once rendering of the frame is finished, so the capture
		// waits for the end of the frame.
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
        
        // Sized from the screen at capture time, so the file name and pixel data always agree on
        // dimensions.
        Texture2D screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
		screenshotTexture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenshotTexture.Apply();
        
        byte[] screenshotData = screenshotTexture.EncodeToPNG();

		// The texture is destroyed after encoding because Unity textures are not reclaimed by the
		// garbage collector.
		Destroy(screenshotTexture);
        
		// The name carries the size and a per-second timestamp, for example "Screenshot 1920x1080
		// 20240101-120000.png"; two captures in the same second overwrite each other.
		string filename = string.Format("Screenshot {0}x{1} {2}.png", width, height, System.DateTime.Now.ToString("yyyyMMdd-HHmmss"));
		string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), filename);

		File.WriteAllBytes(path, screenshotData);
	}

    IEnumerator CheckForScreenChanges()
    {
        // Waits one frame so that the first recorded screen size is the one after startup layout,
        // not before it.
        yield return null;

        Instance.currentAspectRatio = (float) Screen.width / Screen.height;
        Instance.currentOrientation = Screen.orientation;

        while (true)
        {
            // Polled once per second, so listeners learn of a rotation or resize up to a second
            // late.
            yield return new WaitForSeconds(1.0f);

            float ratio = (float) Screen.width / Screen.height;

            // Exact float comparison is fine here because both values come from the same integer
            // division.
            if (currentAspectRatio != ratio)
            {
                Instance.currentAspectRatio = ratio;
                Instance.OnScreenAspectRatioChanged(Instance.currentAspectRatio);
            }

            if (Instance.currentOrientation != Screen.orientation)
            {
                Instance.currentOrientation = Screen.orientation;
                Instance.OnScreenOrientationChanged(Instance.currentOrientation);
            }
        }
    }

    IEnumerator Chronometer()
    {
        // Progress is saved every 30 ticks of about one second each, roughly every 30 seconds of
        // scaled game time.
        int secondsToSave = 30;

        while (true)
        {
            yield return new WaitForSeconds(1.0f);

            // Energy stops refilling once it reaches 10, so it only rises on its own up to that
            // cap.
            if (Instance.persistentData.currentEnergy < 10)
            {
                Instance.persistentData.EnergyTick();
            }
            else
            {
                // A full bar keeps the countdown at a whole recharge, so energy spent from full comes back after 600 s.
                Instance.persistentData.secondsToRechargeEnergy = 600;
            }

            secondsToSave -= 1;

            if (secondsToSave <= 0)
            {
                // Reset before the request so a slow time reply does not delay the next save
                // cycle.
                secondsToSave = 30;

                // The timestamp is taken from the time manager's result rather than the device
                // clock, and saving happens only once that result arrives.
                Instance.TimeManager.RequestTimeWithCallback((TimeManagerResult result) =>
                {
                    Instance.persistentData.timestampLast = result.AsDateTime.ToUnixMillisecs();
                    PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Save<PersistentData>(Instance.PersistentData);
                });
            }            
        }
    }
}
