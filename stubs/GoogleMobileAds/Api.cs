// Stand-in for the Google Mobile Ads Unity plugin (namespace GoogleMobileAds.Api): MobileAds,
// AdRequest, the rewarded video ad and its event arguments, as src uses them. src/GoogleMobileAds
// keeps its own types (Gender, NativeAdType, the client interfaces). No ad is fetched: LoadAd
// answers "loaded" on the next engine frame (or "failed to load" when the setting GAME_AD_FILL is
// "none": the network has no ad to give), and Show plays the whole ad on the next frame, raising
// opening, started, rewarded and closed in that order.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        bool loaded;

        RewardBasedVideoAd() { }

        // a fresh process: no handlers from an earlier run's scene
        public static void Reset()
        {
            Instance.loaded = false;
            Instance.OnAdLoaded = null; Instance.OnAdFailedToLoad = null; Instance.OnAdOpening = null;
            Instance.OnAdStarted = null; Instance.OnAdRewarded = null; Instance.OnAdClosed = null;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.Post(() =>
            {
                if (Environment.GetEnvironmentVariable("GAME_AD_FILL") == "none")
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("RewardBasedVideoAd: the ad is not ready to be shown");
                return;
            }
            loaded = false;
            var reward = new Reward { Type = "coins", Amount = 1 };
            Engine.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                OnAdStarted?.Invoke(this, EventArgs.Empty);
                OnAdRewarded?.Invoke(this, reward);
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
