// Stand-in for the YouAppi SDK: a unit's load fills on the next frame (LoadSuccess, or
// LoadFailure under the test switch); show plays a short ad on the game clock firing AdStarted,
// VideoStart, VideoEnd, Rewarded (rewarded video), then AdEnded. A skipping viewer gets no
// VideoEnd and no Rewarded. Nothing is shown or sent.
using System;
using UnityEngine;


namespace YouAPPiSDK.Api
{
    public class AdUnitEventArg : EventArgs
    {
    }

    public class ErrorEventArgs : EventArgs
    {
        public int _errorCode;
        public string _errorMessage;
    }

    public class YouAppi
    {
        /// <summary>Test switch: no unit ever fills.</summary>
        public static bool FailToFill;

        /// <summary>Test switch: the viewer closes each ad before its end.</summary>
        public static bool ViewerSkips;

        public bool userConsent { get; set; }
        public bool ageRestrictedUser { get; set; }
        public bool isInitialized { get; private set; }

        internal static void Reset()
        {
            FailToFill = false;
            ViewerSkips = false;
        }

        public void initialize(string accessToken, bool debug)
        {
            isInitialized = true;
            Debug.Log("[YouAppi] initialize");
        }

        public YAInterstitialAd interstitialAd(string zoneId)
        {
            return new YAInterstitialAd(zoneId);
        }

        public YAInterstitialVideoAd interstitialVideo(string zoneId)
        {
            return new YAInterstitialVideoAd(zoneId);
        }

        public YARewardedVideoAd rewardedVideo(string zoneId)
        {
            return new YARewardedVideoAd(zoneId);
        }
    }

    public abstract class YAAdUnit
    {
        public event EventHandler<AdUnitEventArg> LoadSuccess;
        public event EventHandler<ErrorEventArgs> LoadFailure;
        public event EventHandler<AdUnitEventArg> AdStarted;
        public event EventHandler<AdUnitEventArg> AdEnded;
        public event EventHandler<AdUnitEventArg> CardShow;
        public event EventHandler<AdUnitEventArg> CardClose;
        public event EventHandler<ErrorEventArgs> ShowFailure;
        public event EventHandler<AdUnitEventArg> AdClick;

        readonly string zoneId;
        bool available;
        bool loading;

        protected YAAdUnit(string zoneId)
        {
            this.zoneId = zoneId;
        }

        protected AdUnitEventArg Arg { get { return new AdUnitEventArg(); } }

        public bool isAvailable()
        {
            return available;
        }

        public void load()
        {
            if (loading) return;
            loading = true;
            Host.After(0f, () =>
            {
                loading = false;
                if (YouAppi.FailToFill)
                {
                    LoadFailure?.Invoke(this, new ErrorEventArgs { _errorCode = 204, _errorMessage = "No fill" });
                    return;
                }
                available = true;
                LoadSuccess?.Invoke(this, Arg);
            });
        }

        public void show()
        {
            if (!available)
            {
                ShowFailure?.Invoke(this, new ErrorEventArgs { _errorCode = 1, _errorMessage = "Not loaded" });
                return;
            }
            available = false;
            bool skipped = YouAppi.ViewerSkips;
            Debug.Log("[YouAppi] showing " + zoneId);
            AdStarted?.Invoke(this, Arg);
            Started();
            Host.After(UnityEngine.Advertisements.Advertisement.AdSeconds, () =>
            {
                Played(skipped);
                CardShow?.Invoke(this, Arg);
                CardClose?.Invoke(this, Arg);
                Debug.Log("[YouAppi] " + zoneId + " ended" + (skipped ? " (skipped)" : ""));
                AdEnded?.Invoke(this, Arg);
            });
        }

        protected virtual void Started()
        {
        }

        protected virtual void Played(bool skipped)
        {
        }
    }

    public class YAInterstitialAd : YAAdUnit
    {
        public YAInterstitialAd(string zoneId) : base(zoneId) { }
    }

    public class YAInterstitialVideoAd : YAAdUnit
    {
        public event EventHandler<AdUnitEventArg> VideoStart;
        public event EventHandler<AdUnitEventArg> VideoEnd;

        public YAInterstitialVideoAd(string zoneId) : base(zoneId) { }

        protected override void Started()
        {
            VideoStart?.Invoke(this, Arg);
        }

        protected override void Played(bool skipped)
        {
            if (!skipped) VideoEnd?.Invoke(this, Arg);
        }
    }

    public class YARewardedVideoAd : YAAdUnit
    {
        public event EventHandler<AdUnitEventArg> VideoStart;
        public event EventHandler<AdUnitEventArg> VideoEnd;
        public event EventHandler<AdUnitEventArg> Rewarded;

        public YARewardedVideoAd(string zoneId) : base(zoneId) { }

        protected override void Started()
        {
            VideoStart?.Invoke(this, Arg);
        }

        protected override void Played(bool skipped)
        {
            if (skipped) return;
            VideoEnd?.Invoke(this, Arg);
            Rewarded?.Invoke(this, Arg);
        }
    }
}
