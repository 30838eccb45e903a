using System;
using System.Collections;
using Extensions.System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Script of the game's first scene: settles the save mode (asking the player the first time),
/// signs in when the mode is the signed-in one, loads the save, credits the time away, starts the
/// energy clock and the ads, downloads the character and stage definitions showing the progress,
/// and then goes on to the logo scene.
/// </summary>
public class Preloader : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key set to 1 once the player has signed in to the game service.
    /// </summary>
    public const string authModeKey = "AuthMode";

    /// <summary>
    /// Scene loaded once the game is ready; it shows the logo and then loads the main menu.
    /// </summary>
    [SerializeField]
    private string logoSceneName = "Logo";

    /// <summary>
    /// Downloads every character and stage definition. A failed download goes on too: each
    /// definition is asked for again when a fight needs it.
    /// </summary>
    [SerializeField]
    private BundleDownloader bundleDownloader;

    /// <summary>
    /// Shows the download's progress.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI progressText;

    /// <summary>
    /// The game manager whose clock and ads were started. It lives the whole run, so when the
    /// Preloader runs again (the cheats' data wipe loads it) they are not started twice.
    /// </summary>
    private static GameManager startedManager;

    private IEnumerator Start()
    {
        if (!PlayerPrefs.HasKey(authModeKey))
        {
            // The first start asks where to keep the progress, and goes on once the player chose.
            bool? cloudChosen = null;
            IdentityModePopup popup = Singleton<PopupManager>.Instance.ShowPopup<IdentityModePopup>();
            popup.OnLocalModeRequest += () => cloudChosen = false;
            popup.OnCloudModeRequest += () => cloudChosen = true;

            yield return new WaitUntil(() => cloudChosen.HasValue);

            // A failed sign-in leaves the local mode; the player can connect later from the settings.
            PlayerPrefs.SetInt(authModeKey, cloudChosen.Value && SignIn() ? 1 : 0);
            PlayerPrefs.Save();
        }
        else if (PlayerPrefs.GetInt(authModeKey) == 1)
        {
            SignIn();
        }

        GameManager gameManager = Singleton<GameManager>.Instance;
        PersistentData data = PriledexSystem.Singleton<PriledexSystem.IdentityManager>.Instance.Load<PersistentData>() ?? new PersistentData();
        gameManager.PersistentData = data;
        Localization.CurrentLanguage = data.language;

        // The time away is measured on the clock the saves are stamped with.
        bool timeKnown = false;
        gameManager.TimeManager.RequestTimeWithCallback(result =>
        {
            long now = result.AsDateTime.ToUnixMillisecs();
            data.AccountForTime((int)Math.Min((now - data.timestampLast) / 1000, int.MaxValue));
            data.timestampLast = now;
            timeKnown = true;
        });

        yield return new WaitUntil(() => timeKnown);

        if (startedManager != gameManager)
        {
            startedManager = gameManager;
            gameManager.StartTimeTracking();
            gameManager.AdsManager.Initialize();
        }

        bundleDownloader.StartLoad();

        do
        {
            yield return null;
            progressText.text = bundleDownloader.Percentage;
        }
        while (!bundleDownloader.IsDone);

        SceneManager.LoadScene(logoSceneName);
    }

    private static bool SignIn()
    {
        UM_GameServiceManager.Instance.Connect();

        return UM_GameServiceManager.Instance.IsConnected;
    }
}
