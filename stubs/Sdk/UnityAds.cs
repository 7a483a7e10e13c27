// Stand-in for Unity Ads (UnityEngine.Advertisements): initialising fills the placements on the
// next frame; Show plays a short ad on the game clock and calls resultCallback with Finished, or
// Skipped when a test makes the viewer skip. Nothing is shown or sent.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Seconds of game time an ad plays.</summary>
        public const float AdSeconds = 1f;

        /// <summary>Test switch: no placement ever fills.</summary>
        public static bool FailToFill;

        /// <summary>Test switch: the viewer closes the ad before its end.</summary>
        public static bool ViewerSkips;

        static bool filled;
        static bool showing;

        public static bool isInitialized { get; private set; }

        internal static void Reset()
        {
            FailToFill = false;
            ViewerSkips = false;
            filled = false;
            showing = false;
            isInitialized = false;
        }

        public static void Initialize(string gameId)
        {
            Initialize(gameId, false);
        }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("[Unity Ads] initialize " + gameId);
            isInitialized = true;
            Fill();
        }

        static void Fill()
        {
            Host.After(0f, () =>
            {
                filled = !FailToFill;
                Debug.Log(filled ? "[Unity Ads] placements ready" : "[Unity Ads] no fill");
            });
        }

        public static bool IsReady()
        {
            return IsReady(null);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && filled && !showing;
        }

        public static void Show()
        {
            Show(null, null);
        }

        public static void Show(ShowOptions options)
        {
            Show(null, options);
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId))
            {
                Debug.Log("[Unity Ads] show failed: not ready");
                options?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            showing = true;
            filled = false;
            Debug.Log("[Unity Ads] showing " + (placementId ?? "video"));
            bool skipped = ViewerSkips;
            Host.After(AdSeconds, () =>
            {
                showing = false;
                ShowResult result = skipped ? ShowResult.Skipped : ShowResult.Finished;
                Debug.Log("[Unity Ads] ad ended: " + result);
                options?.resultCallback?.Invoke(result);
                Fill();
            });
        }
    }
}
