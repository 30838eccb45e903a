// Stand-in for Stan's Assets' GoogleMobileAd (AdMob): ready once initialized; a rewarded video plays to its end, rewards, then closes.
using System;
using UnityEngine;

public static class GoogleMobileAd
{
    private const string RewardType = "reward";

    public static event Action OnRewardedVideoLoaded;
    public static event Action<int> OnRewardedVideoAdFailedToLoad;
    public static event Action<string, int> OnRewarded;
    public static event Action OnRewardedVideoAdClosed;

    private static bool rewardedVideoLoaded;

    public static bool IsInited { get; private set; }

    public static void Init()
    {
        IsInited = true;
    }

    /// <summary>Loads an interstitial and shows it when loaded: at once here.</summary>
    public static void StartInterstitialAd()
    {
        ShowInterstitialAd();
    }

    public static void ShowInterstitialAd()
    {
        if (IsInited) {
            Debug.Log("[GoogleMobileAd] Interstitial shown and closed.");
        }
    }

    /// <summary>Loads a rewarded video: OnRewardedVideoLoaded once initialized, else OnRewardedVideoAdFailedToLoad.</summary>
    public static void LoadRewardedVideo()
    {
        if (!IsInited) {
            OnRewardedVideoAdFailedToLoad?.Invoke(0);
            return;
        }

        rewardedVideoLoaded = true;
        OnRewardedVideoLoaded?.Invoke();
    }

    /// <summary>Plays the loaded rewarded video to its end: OnRewarded, then OnRewardedVideoAdClosed.</summary>
    public static void ShowRewardedVideo()
    {
        if (!rewardedVideoLoaded) {
            return;
        }

        rewardedVideoLoaded = false;
        OnRewarded?.Invoke(RewardType, 1);
        OnRewardedVideoAdClosed?.Invoke();
    }
}
