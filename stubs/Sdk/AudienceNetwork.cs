// Stand-in for Facebook Audience Network: a load fills on the next frame and calls the
// ...DidLoad callback (or ...DidFailWithError); Show plays the ad, logging its impression. The
// banner is logged as shown or disposed. Nothing is shown or sent.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    /// <summary>Test switches shared by every Audience Network unit.</summary>
    public static class AdStandIn
    {
        public static bool FailToFill;

        internal static void Reset()
        {
            FailToFill = false;
        }

        internal static void Fill(string label, Func<bool> alive, Action loaded, Action<string> failed)
        {
            Host.After(0f, () =>
            {
                if (!alive()) return;
                if (FailToFill)
                {
                    Debug.Log("[FB Ads stand-in] " + label + " no fill");
                    failed?.Invoke("No fill");
                    return;
                }
                loaded?.Invoke();
            });
        }
    }

    public enum AdSize
    {
        BANNER_HEIGHT_50,
        BANNER_HEIGHT_90,
        RECTANGLE_HEIGHT_250
    }

    public enum AdPosition
    {
        CUSTOM,
        TOP,
        BOTTOM
    }

    public class AdView : IDisposable
    {
        bool disposed;

        public Action AdViewDidLoad;
        public Action<string> AdViewDidFailWithError;
        public Action AdViewWillLogImpression;
        public Action AdViewDidClick;

        public AdView(string placementId, AdSize size)
        {
        }

        public void Register(GameObject gameObject)
        {
        }

        public void LoadAd()
        {
            AdStandIn.Fill("banner", () => !disposed, () => AdViewDidLoad?.Invoke(), AdViewDidFailWithError);
        }

        public bool Show(AdPosition position)
        {
            Debug.Log("[FB Ads stand-in] banner shown (" + position + ")");
            AdViewWillLogImpression?.Invoke();
            return true;
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Debug.Log("[FB Ads stand-in] banner disposed");
        }

        public static implicit operator bool(AdView view)
        {
            return view != null && !view.disposed;
        }
    }

    /// <summary>A full-screen unit: it fills on the next frame, and Show logs its impression.</summary>
    public abstract class FullScreenAd : IDisposable
    {
        bool disposed;

        public void Register(GameObject gameObject)
        {
        }

        protected void Load(string label, Action loaded, Action<string> failed)
        {
            AdStandIn.Fill(label, () => !disposed, loaded, failed);
        }

        /// <summary>
        /// In this stub Play always returns true and fires the impression, even for a unit that
        /// never loaded or was disposed, and no close callback follows. Audience Network's Show
        /// returns false when no ad is loaded.
        /// </summary>
        protected bool Play(string label, Action impression)
        {
            Debug.Log("[FB Ads stand-in] showing " + label);
            impression?.Invoke();
            return true;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public Action InterstitialAdDidLoad;
        public Action<string> InterstitialAdDidFailWithError;
        public Action InterstitialAdWillLogImpression;
        public Action InterstitialAdDidClick;

        public InterstitialAd(string placementId)
        {
        }

        public void LoadAd()
        {
            Load("interstitial", () => InterstitialAdDidLoad?.Invoke(), InterstitialAdDidFailWithError);
        }

        public bool Show()
        {
            return Play("interstitial", InterstitialAdWillLogImpression);
        }
    }

    public class RewardedVideoAd : FullScreenAd
    {
        public Action RewardedVideoAdDidLoad;
        public Action<string> RewardedVideoAdDidFailWithError;
        public Action RewardedVideoAdWillLogImpression;
        public Action RewardedVideoAdDidClick;

        public RewardedVideoAd(string placementId)
        {
        }

        public void LoadAd()
        {
            Load("rewarded video", () => RewardedVideoAdDidLoad?.Invoke(), RewardedVideoAdDidFailWithError);
        }

        public bool Show()
        {
            return Play("rewarded video", RewardedVideoAdWillLogImpression);
        }
    }
}
