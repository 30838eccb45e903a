/*
 * Coordinates Unity Ads, GoogleMobileAd and a TapjoyAdapter on the same GameObject to show
 * interstitials and rewarded or skippable videos. Initialize starts a coroutine that brings up
 * Unity Ads, then Google, then Tapjoy. It then starts a once-per-second loop that asks Google for
 * a rewarded video whenever no request is pending. Google callbacks flip the loaded and requested
 * flags that the show methods and that loop read. Each rewarded show stores the caller's
 * identifier, and OnRewardFromVideoReceive later hands it back when the reward arrives.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
	#region Fields

	[SerializeField]
	string androidGameId;

	[SerializeField]
	string iosGameId;

	[SerializeField]
	string videoPlacementName;

	[SerializeField]
	string rewardedVideoPlacementName;

	/// <summary>
	/// Minimum real-time seconds between main menu interstitials.
	/// </summary>
	[SerializeField]
	float mainMenuAdPeriod = 120.0f;

	[SerializeField]
	bool showMainMenuAdOnStart = true;

	/// <summary>
	/// Real time of the last main menu interstitial. It starts at 0 and is pushed negative so the
	/// first check passes.
	/// </summary>
	float lastMainMenuAdTimestamp;

	bool isInitialized;
	/// <summary>
	/// Set only by the Google loaded callback. It is cleared on show, close or load failure, so a
	/// loaded video is shown at most once.
	/// </summary>
	bool isRewardedVideoLoaded;
	/// <summary>
	/// True from the moment StartAutoVideoCheck asks for a video until Google reports close or load
	/// failure, which stops the loop from stacking requests.
	/// </summary>
	bool isRewardedVideoRequested;
	/// <summary>
	/// Identifier of the pending reward, kept between the show call and the asynchronous reward
	/// callback.
	/// </summary>
	string rewardIdentifier;

	#endregion

	#region Properties

	public bool IsInitialized
	{
		get { return this.isInitialized; }
	}

	public bool IsRewardedVideoLoaded
	{
		get { return this.isRewardedVideoLoaded; }
	}

	public bool IsRewardedVideoRequested
	{
		get { return this.isRewardedVideoRequested; }
	}

	#endregion

	#region Events

	/// <summary>
	/// The empty default handler lets the event be invoked without a null check when nobody has
	/// subscribed.
	/// </summary>
	public event Action<string> OnRewardFromVideoReceive = (string rewardIdentifier) => { };

	#endregion

	#region Lifecycle

	void Awake()
	{
		// Handlers are attached in Awake, before Initialize can run, so no Google callback is
		// missed.
		GoogleMobileAd.OnRewardedVideoAdClosed += this.OnRewardedVideoClosed;
		GoogleMobileAd.OnRewardedVideoLoaded += this.OnRewardedVideoLoaded;
		GoogleMobileAd.OnRewarded += this.OnRewarded;
		GoogleMobileAd.OnRewardedVideoAdFailedToLoad += this.OnRewardedVideoAdFailedToLoad;
	}

	void OnDestroy()
	{
		// Detaching here stops the Google callbacks from reaching this component after it is
		// destroyed.
		GoogleMobileAd.OnRewardedVideoAdClosed -= this.OnRewardedVideoClosed;
		GoogleMobileAd.OnRewardedVideoLoaded -= this.OnRewardedVideoLoaded;
		GoogleMobileAd.OnRewarded -= this.OnRewarded;
		GoogleMobileAd.OnRewardedVideoAdFailedToLoad -= this.OnRewardedVideoAdFailedToLoad;
	}

	#endregion

	#region Public Methods

	public void Initialize()
	{
		if (showMainMenuAdOnStart)
		{
			// With a period of 120 the timestamp becomes -121, so at real time 0.5 the check 0.5 >
			// -121 + 120 passes and the first menu ad shows at once.
			lastMainMenuAdTimestamp -= (mainMenuAdPeriod + 1f);
		}

		StartCoroutine(StartInitialization());
	}

	public void ShowMainMenuInterstitial()
	{
		// Before Google is ready the call returns quietly and the timestamp is left untouched.
		if (!GoogleMobileAd.IsInited)
			return;

		if (Time.realtimeSinceStartup > lastMainMenuAdTimestamp + mainMenuAdPeriod)
		{
			// The timestamp is updated only when an ad is actually started, so calls inside the
			// period do nothing.
			lastMainMenuAdTimestamp = Time.realtimeSinceStartup;
			GoogleMobileAd.StartInterstitialAd();
		}
	}

	public void ShowRewardedVideo_Google(string rewardIdentifier)
	{
		if (this.isRewardedVideoLoaded)
		{
			this.rewardIdentifier = rewardIdentifier;

			// Clearing the flag before showing means a second call shows the unready popup until a
			// new video loads. The requested flag stays true until close or failure, so no new
			// load starts meanwhile.
			this.isRewardedVideoLoaded = false;
			Debug.Log("[AdsManager] Showing video.");
			GoogleMobileAd.ShowRewardedVideo();
		}
		else
		{
			Debug.Log("[AdsManager] Tried to show video, but it was not loaded.");

			MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
			popup.TitleText = Localization.GetString("Popup.VideoUnready.Title");
			popup.CaptionText = Localization.GetString("Popup.VideoUnready.Caption");
			popup.ButtonText = Localization.GetString("UI.Button.OK");
		}
	}

	public void ShowRewardedVideo_Unity(string rewardIdentifier)
	{
		// Readiness comes from Unity Ads for the placement, not from the Google flags, so this
		// path works without the polling loop.
		if (Advertisement.IsReady(this.rewardedVideoPlacementName))
		{
			this.rewardIdentifier = rewardIdentifier;
			Debug.Log("[AdsManager] Showing video.");

			ShowOptions showOptions = new ShowOptions
			{
				resultCallback = OnRewarded_Unity
			};

			// The reward is granted later, in OnRewarded_Unity, through the result callback.
			Advertisement.Show(this.rewardedVideoPlacementName, showOptions);
		}
		else
		{
			Debug.Log("[AdsManager] Tried to show video, but it was not loaded.");

			MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
			popup.TitleText = Localization.GetString("Popup.VideoUnready.Title");
			popup.CaptionText = Localization.GetString("Popup.VideoUnready.Caption");
			popup.ButtonText = Localization.GetString("UI.Button.OK");
		}
	}

	public void ShowRewardedVideo_UnityTapjoy(string rewardIdentifier)
	{
		if (Advertisement.IsReady(this.rewardedVideoPlacementName))
		{
			this.rewardIdentifier = rewardIdentifier;
			Debug.Log("[AdsManager] Showing video.");

			ShowOptions showOptions = new ShowOptions
			{
				resultCallback = OnRewarded_Unity
			};

			Advertisement.Show(this.rewardedVideoPlacementName, showOptions);
		}
		else
		{
			Debug.Log("[AdsManager] Tried to show video, but it was not loaded.");

			MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
			popup.TitleText = Localization.GetString("Popup.VideoUnready.Title");
			popup.CaptionText = Localization.GetString("Popup.VideoUnready.Caption");
			popup.ButtonText = Localization.GetString("UI.Button.OK");
		}
	}

	public void ShowSkippableVideo_Unity()
	{
		if (Advertisement.IsReady(this.videoPlacementName))
		{
			Debug.Log("[AdsManager] Showing video.");

			Advertisement.Show(this.videoPlacementName);
		}
		else
		{
			Debug.Log("[AdsManager] Tried to show video, but it was not loaded.");

			MessageBoxPopup popup = PopupManager.Instance.ShowPopup<MessageBoxPopup>();
			popup.TitleText = Localization.GetString("Popup.VideoUnready.Title");
			popup.CaptionText = Localization.GetString("Popup.VideoUnready.Caption");
			popup.ButtonText = Localization.GetString("UI.Button.OK");
		}
	}

	public void ShowSkippableVideo_UnityTapjoy()
	{
		if (Advertisement.IsReady(this.videoPlacementName))
		{
			Debug.Log("[AdsManager] Showing video.");

			ShowOptions showOptions = new ShowOptions
			{
				resultCallback = OnSkippable_Unity
			};

			Advertisement.Show(this.videoPlacementName, showOptions);
		}
		else
		{
			// When the Unity placement is not ready, a Google interstitial is shown instead of the
			// unready popup.
			GoogleMobileAd.ShowInterstitialAd();
		}
	}

	public void OnSkippable_Unity(ShowResult showResult)
	{ }

	/// <summary>
	/// The arguments are ignored; the identifier stored by the last show call is what listeners
	/// receive.
	/// </summary>
	public void OnRewarded(string arg1, int arg2)
	{
		Debug.Log("[AdsManager] Reward received!");

		this.OnRewardFromVideoReceive(this.rewardIdentifier);
	}

	public void OnRewarded_Unity(ShowResult showResult)
	{
		// Only a finished view grants the reward; skipped or failed views give nothing.
		if(showResult == ShowResult.Finished)
		{
			this.OnRewardFromVideoReceive(this.rewardIdentifier);
		}
	}

	// Гугл
	void OnRewardedVideoAdFailedToLoad(int obj)
	{
		Debug.Log("[AdsManager] Rewarded video failed to load.");

		// Clearing both flags lets the next tick of StartAutoVideoCheck request a fresh video.
		this.isRewardedVideoLoaded = false;
		this.isRewardedVideoRequested = false;
	}

	public void OnRewardedVideoLoaded()
	{
		Debug.Log("[AdsManager] Rewarded video ready.");
		this.isRewardedVideoLoaded = true;
	}

	public void OnRewardedVideoClosed()
	{
		Debug.Log("[AdsManager] Closing rewarded video.");

		// Resetting requested here is what lets the polling loop load the next video after one has
		// been shown.
		this.isRewardedVideoLoaded = false;
		this.isRewardedVideoRequested = false;
	}

	#endregion

	#region Coroutines

	IEnumerator StartInitialization()
	{
		Advertisement.Initialize(this.androidGameId);

		// Each wait polls once per frame and has no timeout, so the coroutine stays here until the
		// SDK reports ready.
		while (!Advertisement.isInitialized)
		{
			yield return null;
		}

		GoogleMobileAd.Init();

		while (!GoogleMobileAd.IsInited)
		{
			yield return null;
		}

		if (this.showMainMenuAdOnStart)
		{
			lastMainMenuAdTimestamp -= (mainMenuAdPeriod + 1f);
		}

		// One extra frame passes before the Tapjoy adapter is initialized.
		yield return null;

		this.GetComponent<TapjoyAdapter>().Initialize();

		// IsInitialized turns true only after all three SDKs have been started.
		this.isInitialized = true;

		StartCoroutine(StartAutoVideoCheck());
	}

	IEnumerator StartAutoVideoCheck()
	{
		while (true)
		{
			// Real-time waiting keeps the check running at one-second intervals even when
			// Time.timeScale is 0.
			yield return new WaitForSecondsRealtime(1f);

			if (!isRewardedVideoRequested)
			{
				GoogleMobileAd.LoadRewardedVideo();
				isRewardedVideoRequested = true;
			}
		}
	}

	/// <summary>
	/// Callers must run this through StartCoroutine. The delay is in real seconds, and it then
	/// follows the Google rewarded path with its unready popup.
	/// </summary>
	public IEnumerator WaitAndShowRewardedVideo(float delay, string rewardIdentifier)
	{
		yield return new WaitForSecondsRealtime(delay);

		ShowRewardedVideo_Google(rewardIdentifier);
	}

	#endregion
}
