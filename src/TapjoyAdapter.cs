/*
 * Implements IAdsProvider on top of the Tapjoy SDK, offering offer walls, rewarded videos and
 * skippable videos but no banners or interstitials. Initialize connects if needed and waits for
 * the connection. It then creates a placement per configured name, requests its content, and polls
 * the currency balance every 30 real seconds. Show calls run coroutines that wait until the
 * placement has content and then show it. Static SDK events, subscribed in Awake and removed in
 * OnDestroy, re-request content after dismissal or failure. They also forward earned currency
 * through OnCurrencyObtain and report a finished rewarded video through OnRewardObtain with the
 * identifier saved when it was shown.
 */
using System.Collections;
using UnityEngine;
using TapjoyUnity;
using System;

public class TapjoyAdapter : MonoBehaviour, IAdsProvider
{
    /// <summary>
    /// Starting with empty handlers lets Invoke be called without a null check even when nobody has
    /// subscribed.
    /// </summary>
    public event Action<int> OnCurrencyObtain = amount => { };
    public event Action<string> OnRewardObtain = identifier => { };

    //------------------------------------------------------------------------/
    // Fields
    //------------------------------------------------------------------------/
    [SerializeField]
    private string offerWallPlacementName = default;

    [SerializeField]
    private string rewardedVideoPlacementName = default;

    [SerializeField]
    private string skippableVideoPlacementName = default;

    /// <summary>
    /// Set only at the end of StartInitialization, after all three placements exist and have
    /// requested content.
    /// </summary>
    private bool isInitialized;

    /// <summary>
    /// Stored when a rewarded video is shown and passed to OnRewardObtain on completion; a later
    /// ShowRewardedVideo overwrites it.
    /// </summary>
    private string rewardIdentifier;

    private TJPlacement offerWallPlacement;

    private TJPlacement rewardedVideoPlacement;

    private TJPlacement skippableVideoPlacement;

    //------------------------------------------------------------------------/
    // Properties
    //------------------------------------------------------------------------/
    public bool IsInitialized
    {
        get { return this.isInitialized; }
    }

    public bool SupportsBanners
    {
        get { return false; }
    }

    public bool SupportsInterstitials
    {
        get { return false; }
    }

    public bool SupportsOfferWalls
    {
        // Support depends only on whether a placement name was configured in the inspector.
        get { return !string.IsNullOrEmpty(this.offerWallPlacementName); }
    }

    public bool SupportsRewardedVideos
    {
        get { return !string.IsNullOrEmpty(this.rewardedVideoPlacementName); }
    }

    public bool SupportsSkippableVideos
    {
        get { return !string.IsNullOrEmpty(this.skippableVideoPlacementName); }
    }

    public bool IsBannerReady
    {
        get { return false; }
    }

    public bool IsInterstitialReady
    {
        get { return false; }
    }

    public bool IsOfferWallReady
    {
        // Always false, even when offer wall content is loaded; StartOfferWall does its own
        // readiness wait.
        get { return false; }
    }

    public bool IsRewardedVideoReady
    {
        // Returns false without touching the placement when no name is configured.
        get { return this.SupportsRewardedVideos ? this.rewardedVideoPlacement.IsContentReady() : false; }
    }

    public bool IsSkippableVideoReady
    {
        get { return this.SupportsSkippableVideos ? this.skippableVideoPlacement.IsContentReady() : false; }
    }

    //------------------------------------------------------------------------/
    // Messages
    //------------------------------------------------------------------------/
    public void Awake()
    {
        Tapjoy.OnConnectSuccess += this.OnConnectSuccess;
        Tapjoy.OnEarnedCurrency += this.OnEarnedCurrency;

        // TJPlacement events are static and fire for every placement, so each handler receives the
        // placement and acts on that one.
        TJPlacement.OnContentDismiss += this.OnContentDismiss;
        TJPlacement.OnRequestFailure += this.OnRequestFailure;
        TJPlacement.OnVideoComplete += this.OnVideoComplete;
    }

    private void OnRequestFailure(TJPlacement placement, string error)
    {
        Debug.LogFormat("[TapjoyAdapter] Placement request error. {0}", error);
        // Each failure triggers a new request for the same placement, so it keeps retrying until
        // content loads.
        placement.RequestContent();
    }

    /// <summary>
    /// Removing the static handlers stops a destroyed component from receiving SDK callbacks.
    /// </summary>
    public void OnDestroy()
    {
        Tapjoy.OnConnectSuccess -= this.OnConnectSuccess;
        Tapjoy.OnEarnedCurrency -= this.OnEarnedCurrency;
        TJPlacement.OnContentDismiss -= this.OnContentDismiss;
        TJPlacement.OnRequestFailure -= this.OnRequestFailure;
        TJPlacement.OnVideoComplete -= this.OnVideoComplete;
    }

    //------------------------------------------------------------------------/
    // IAdsProvider
    //------------------------------------------------------------------------/
    public void Initialize()
    {
        this.StartCoroutine(StartInitialization());
    }

    public void ShowBanner()
    {
    }

    public void ShowInterstitial()
    {
    }

    public void ShowOfferWall()
    {
        this.StartCoroutine(this.StartOfferWall());
    }

    public void ShowRewardedVideo(string rewardIdentifier)
    {
        this.StartCoroutine(this.StartRewardedVideo(rewardIdentifier));
    }

    public void ShowSkippableVideo()
    {
        this.StartCoroutine(this.StartSkippableVideo());
    }

    //------------------------------------------------------------------------/
    // Actions
    //------------------------------------------------------------------------/
    private void OnConnectSuccess()
    {
        Debug.Log("[TapjoyAdapter] Connected to Tapjoy services.");
    }

    private void OnEarnedCurrency(string currencyName, int amount)
    {
        // Only the amount is forwarded; the currency name is dropped.
        this.OnCurrencyObtain.Invoke(amount);
    }

    private void OnContentDismiss(TJPlacement placement)
    {
        // Requesting new content after dismissal lets the same placement be shown again later.
        placement.RequestContent();
    }

    private void OnVideoComplete(TJPlacement placement)
    {
        // Only the rewarded placement grants a reward; completions of other placements are
        // ignored.
        if (placement == this.rewardedVideoPlacement)
        {
            this.OnRewardObtain.Invoke(this.rewardIdentifier);
        }
    }

    //------------------------------------------------------------------------/
    // Coroutines
    //------------------------------------------------------------------------/
    private IEnumerator StartInitialization()
    {
        // Connect is issued only if not already connected. The loop then checks every frame, with
        // no timeout, until the SDK reports a connection.
        if (!Tapjoy.IsConnected)
        {
            Tapjoy.Connect();
        }

        while (!Tapjoy.IsConnected)
        {
            yield return null;
        }

        this.offerWallPlacement = TJPlacement.CreatePlacement(this.offerWallPlacementName);
        // Content is requested right away so it can be ready before the first Show call.
        this.offerWallPlacement.RequestContent();

        this.rewardedVideoPlacement = TJPlacement.CreatePlacement(this.rewardedVideoPlacementName);
        this.rewardedVideoPlacement.RequestContent();

        this.skippableVideoPlacement = TJPlacement.CreatePlacement(this.skippableVideoPlacementName);
        this.skippableVideoPlacement.RequestContent();

        this.isInitialized = true;

        this.StartCoroutine(this.StartCheckingForEarnedCurrency());
    }

    private IEnumerator StartCheckingForEarnedCurrency()
    {
        while (true)
        {
            if (Tapjoy.IsConnected)
            {
                // Earned currency reaches this class only through the OnEarnedCurrency handler.
                // The wait uses unscaled time, so polling continues while timeScale is zero.
                Tapjoy.GetCurrencyBalance();
            }

            yield return new WaitForSecondsRealtime(30);
        }
    }

    private IEnumerator StartOfferWall()
    {
        if (Tapjoy.IsConnected)
        {
            // Checks twice a second in real time, even while timeScale is zero. If the SDK is not
            // connected, the whole call does nothing.
            while (!this.offerWallPlacement.IsContentReady())
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            this.offerWallPlacement.ShowContent();
        }
    }

    private IEnumerator StartRewardedVideo(string rewardIdentifier)
    {
        if (Tapjoy.IsConnected)
        {
            while (!this.rewardedVideoPlacement.IsContentReady())
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            // The identifier is stored only once content is ready, just before showing, so
            // OnVideoComplete reports the identifier of the video actually shown.
            this.rewardIdentifier = rewardIdentifier;
            this.rewardedVideoPlacement.ShowContent();
        }
    }

    private IEnumerator StartSkippableVideo()
    {
        if (Tapjoy.IsConnected)
        {
            while (!this.skippableVideoPlacement.IsContentReady())
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            this.skippableVideoPlacement.ShowContent();
        }
    }
}
