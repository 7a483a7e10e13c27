// Stand-in for the Google Mobile Ads (AdMob) plugin: a load request fills on the next frame and
// fires OnAdLoaded; Show plays a short ad on the game clock firing OnAdOpening, (OnAdStarted,
// OnAdRewarded for rewarded video) and OnAdClosed. Banners are logged as shown or destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GoogleMobileAds.Api
{
    /// <summary>Test switches shared by every AdMob unit.</summary>
    public static class AdStandIn
    {
        public static bool FailToFill;
        public static bool ViewerSkips;

        internal static void Reset()
        {
            FailToFill = false;
            ViewerSkips = false;
            RewardBasedVideoAd.ResetInstance();
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("[AdMob] initialize " + appId);
        }
    }

    public class AdRequest
    {
        readonly List<string> testDevices = new List<string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();

            public Builder AddTestDevice(string deviceId)
            {
                request.testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return request;
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public abstract class AdUnitStandIn
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected bool loaded;
        protected bool destroyed;
        protected string label;

        public bool IsLoaded()
        {
            return loaded && !destroyed;
        }

        protected void RequestFill()
        {
            Host.After(0f, () =>
            {
                if (destroyed) return;
                if (AdStandIn.FailToFill)
                {
                    Debug.Log("[AdMob] " + label + " failed to load");
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                loaded = true;
                Debug.Log("[AdMob] " + label + " loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
                Loaded();
            });
        }

        protected virtual void Loaded()
        {
        }

        /// <summary>Plays a loaded ad: opening now, closed after the ad's seconds; played says if it was watched.</summary>
        protected void Play(Action opened, Action<bool> played)
        {
            if (!IsLoaded()) return;
            loaded = false;
            bool skipped = AdStandIn.ViewerSkips;
            Debug.Log("[AdMob] showing " + label);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            opened?.Invoke();
            Host.After(UnityEngine.Advertisements.Advertisement.AdSeconds, () =>
            {
                played?.Invoke(!skipped);
                Debug.Log("[AdMob] " + label + " closed" + (skipped ? " (skipped)" : ""));
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
            Debug.Log("[AdMob] " + label + " destroyed");
        }
    }

    public class BannerView : AdUnitStandIn
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            label = "banner (" + position + ")";
        }

        public void LoadAd(AdRequest request)
        {
            RequestFill();
        }

        protected override void Loaded()
        {
            Debug.Log("[AdMob] banner shown");
        }
    }

    public class InterstitialAd : AdUnitStandIn
    {
        public InterstitialAd(string adUnitId)
        {
            label = "interstitial " + adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            RequestFill();
        }

        public void Show()
        {
            Play(null, null);
        }
    }

    public class RewardBasedVideoAd : AdUnitStandIn
    {
        static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        RewardBasedVideoAd()
        {
            label = "rewarded video";
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        internal static void ResetInstance()
        {
            instance = null;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            // The request and adUnitId are ignored in this stub: every load fills unless
            // AdStandIn.FailToFill is set, while AdMob loads the ad unit named by adUnitId.
            RequestFill();
        }

        public void Show()
        {
            // The reward is always type "reward" with amount 1 in this stub, whereas AdMob reports
            // the reward type and amount configured for the ad unit.
            Play(() => OnAdStarted?.Invoke(this, EventArgs.Empty),
                 watched => { if (watched) OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 }); });
        }
    }
}
