/*
 * Wraps the YouAppi ad SDK. Start publishes a static Instance, initializes the SDK, creates an
 * interstitial, an interstitial video and a rewarded video unit, hooks their events, and loads all
 * three. Callers pass a request type to a video show method. When that ad ends, its AdEnded
 * handler reads requestType and rewardClaimed: it either grants the matching in-game action or
 * shows a skipped warning on the owning panel, then reloads the unit. rewardClaimed is shared by
 * all three units. Any LoadSuccess clears it, and it is set by the interstitial video's VideoEnd
 * or the rewarded video's Rewarded event.
 */
using UnityEngine;
using YouAPPiSDK;
using YouAPPiSDK.Api;

public class YouAppiScript : MonoBehaviour
{
    private const string accessToken = "YOUR_YOUAPPI_ACCESS_TOKEN";

    /// <summary>
    /// Created in Start; the load, show and ready methods dereference these, so none of them can
    /// run before Start.
    /// </summary>
    private YouAppi youAppi;
    private YAInterstitialAd interstitialAd;
    private YAInterstitialVideoAd interstitialVideoAd;
    private YARewardedVideoAd rewardedVideoAd;

    /// <summary>
    /// Null until this component's Start runs; other scripts reach the show and ready methods
    /// through it.
    /// </summary>
    public static YouAppiScript Instance;

    /// <summary>
    /// Written by the two video show methods and read when a video ad ends. Only one value is held,
    /// so the latest show call decides which action any ending video triggers.
    /// </summary>
    public string requestType;
    /// <summary>
    /// True means the current video counts as watched; AdEnded grants the action only when this is
    /// true.
    /// </summary>
    public bool rewardClaimed;

    void Start()
    {
        Instance = this;
        print("## Initializing YouAppi SDK");

        // Initializing SDK
        youAppi = new YouAppi();
        youAppi.initialize(accessToken, true);

        // Apply user consent to the ads
        youAppi.userConsent = true;

        youAppi.ageRestrictedUser = true;

        print("## isInitialized: " + youAppi.isInitialized);
        print("## User Consent: " + youAppi.userConsent);
        print("## Age Restricted User: " + youAppi.ageRestrictedUser);

        // Units are created and their handlers hooked before loadAllAds, so the first load results
        // reach the handlers.
        initiateInterstitialAd();
        initiateInterstitialVideoAd();
        initiateRewardedVideoAd();
        loadAllAds();
    }

    /// <summary>
    /// Creates the plain interstitial unit with logging handlers. Its AdEnded grants nothing and
    /// does not reload it, so loadInterstitialAd is needed to fetch another ad.
    /// </summary>
    private void initiateInterstitialAd()
    {
        // Assigning zone id to load ad
        interstitialAd = youAppi.interstitialAd("wib_interstitial_ad");

        // Hooking events
        interstitialAd.LoadSuccess += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Interstitial ad loaded successfully");
            // Clears the shared flag, so a load finishing on any unit resets it for all three.
            rewardClaimed = false;
        };

        interstitialAd.LoadFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## Failed loading interstitial ad for reason: " + AdUnitEventArg._errorCode + " with error message: " + AdUnitEventArg._errorMessage);
        };

        interstitialAd.AdStarted += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Started playing interstitial ad");
        };

        interstitialAd.AdEnded += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Finished playing interstitial ad");
        };

        interstitialAd.CardShow += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## CardShow interstitial ad");
        };

        interstitialAd.CardClose += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## CardClose interstitial ad");
        };

        interstitialAd.ShowFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## ShowFailure interstitial ad");
        };

        interstitialAd.AdClick += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## AdClick interstitial ad");
        };
    }

    /// <summary>
    /// Creates the interstitial video unit. Here, playing the video to its end is what counts as
    /// claiming the reward.
    /// </summary>
    private void initiateInterstitialVideoAd()
    {
        interstitialVideoAd = youAppi.interstitialVideo("wib_interstitial_video");

        interstitialVideoAd.LoadSuccess += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Interstitial video loaded successfully");
            rewardClaimed = false;
        };

        interstitialVideoAd.LoadFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## Failed loading interstitial video for reason: " + AdUnitEventArg._errorCode + " with error message: " + AdUnitEventArg._errorMessage);
        };

        interstitialVideoAd.AdStarted += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Started playing interstitial video");
        };

        interstitialVideoAd.AdEnded += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Finished playing interstitial video");
            // Runs after the ad closes. For example, requestType "reveal" with the video watched
            // to the end calls RevealLetter, while closing it early shows the skipped warning on
            // CrosswordManager. Both "extend" and "skip" go to RestockHelp. A value that matches
            // no case grants nothing, but the unit is still reloaded.
            switch (requestType)
            {
                case "bonus":
                    if (!rewardClaimed)
                    {
                        VideoAdsScript.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        VideoAdsScript.Instance.ShowRewardInfo();
                    }
                    break;
                case "reveal":
                    if (!rewardClaimed)
                    {
                        CrosswordManager.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        CrosswordManager.Instance.RevealLetter();
                    }
                    break;
                case "refresh":
                    if (!rewardClaimed)
                    {
                        RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RefreshTimeTrialPanel.Instance.RefreshViaAds();
                    }
                    break;
                case "extend":
                    if (!rewardClaimed)
                    {
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RestockHelp.Instance.RestockExtendAds();
                    }
                    break;
                case "skip":
                    if (!rewardClaimed)
                    {
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RestockHelp.Instance.RestockSkipAds();
                    }
                    break;
                case "extendOffer":
                    if (!rewardClaimed)
                    {
                        TimeTrialManager.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        TimeTrialManager.Instance.HelpExtendViaAds();
                    }
                    break;
            }
            // Reloads after every ending so another video can be shown next time; when that load
            // succeeds, LoadSuccess clears rewardClaimed again.
            interstitialVideoAd.load();
        };

        interstitialVideoAd.VideoStart += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## VideoStart playing interstitial video");
        };

        interstitialVideoAd.VideoEnd += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## VideoEnd playing interstitial video");
            // This unit's reward condition: the video reached its end before AdEnded runs.
            rewardClaimed = true;
        };

        interstitialVideoAd.CardShow += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("##CardShow interstitial video");
        };

        interstitialVideoAd.CardClose += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## CardClose interstitial video");
        };

        interstitialVideoAd.ShowFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## ShowFailure interstitial video");
        };

        interstitialVideoAd.AdClick += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## AdClick interstitial video");
        };
    }

    /// <summary>
    /// Creates the rewarded video unit. Its dispatch matches the interstitial video, but the claim
    /// comes from the SDK's Rewarded event rather than VideoEnd.
    /// </summary>
    private void initiateRewardedVideoAd()
    {
        rewardedVideoAd = youAppi.rewardedVideo("wib_rewarded_video");

        rewardedVideoAd.LoadSuccess += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Rewarded video loaded successfully");
            rewardClaimed = false;
        };

        rewardedVideoAd.LoadFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## Failed loading rewarded video for reason: " + AdUnitEventArg._errorCode + " with error message: " + AdUnitEventArg._errorMessage);
        };

        rewardedVideoAd.AdStarted += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Started playing rewarded video");
        };

        rewardedVideoAd.AdEnded += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Finished playing rewarded video");

            // Same requestType mapping as the interstitial video: each value picks one panel and
            // one action.
            switch (requestType)
            {
                case "bonus":
                    if (!rewardClaimed)
                    {
                        VideoAdsScript.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        VideoAdsScript.Instance.ShowRewardInfo();
                    }
                    break;
                case "reveal":
                    if (!rewardClaimed)
                    {
                        CrosswordManager.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        CrosswordManager.Instance.RevealLetter();
                    }
                    break;
                case "refresh":
                    if (!rewardClaimed)
                    {
                        RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RefreshTimeTrialPanel.Instance.RefreshViaAds();
                    }
                    break;
                case "extend":
                    if (!rewardClaimed)
                    {
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RestockHelp.Instance.RestockExtendAds();
                    }
                    break;
                case "skip":
                    if (!rewardClaimed)
                    {
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        RestockHelp.Instance.RestockSkipAds();
                    }
                    break;
                case "extendOffer":
                    if (!rewardClaimed)
                    {
                        TimeTrialManager.Instance.ShowAdsWarningPanel("skipped");
                    }
                    else
                    {
                        TimeTrialManager.Instance.HelpExtendViaAds();
                    }
                    break;
            }
            // Reloaded after every ending, whether or not the reward was granted.
            rewardedVideoAd.load();
        };

        rewardedVideoAd.Rewarded += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## Reward event was called");
            // The AdEnded handler grants the action only if this event has set the flag before it
            // runs.
            rewardClaimed = true;
        };

        rewardedVideoAd.VideoStart += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## VideoStart playing rewarded video");
        };

        rewardedVideoAd.VideoEnd += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            // Only logs here, so reaching the end of the video without the Rewarded event grants
            // nothing.
            print("## VideoEnd playing rewarded video");
        };

        rewardedVideoAd.CardShow += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## CardShow rewarded video");
        };

        rewardedVideoAd.CardClose += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## CardClose rewarded video");
        };

        rewardedVideoAd.ShowFailure += (object sender, ErrorEventArgs AdUnitEventArg) =>
        {
            print("## ShowFailure rewarded video");
        };

        rewardedVideoAd.AdClick += (object sender, AdUnitEventArg AdUnitEventArg) =>
        {
            print("## AdClick rewarded video");
        };
    }

    public void loadInterstitialAd()
    {
        interstitialAd.load();
    }

    public void LoadInterstitialVideoAd()
    {
        interstitialVideoAd.load();
    }

    public void loadRewardedVideoAd()
    {
        rewardedVideoAd.load();
    }

    /// <summary>
    /// Requests one ad per unit; each outcome arrives later through that unit's LoadSuccess or
    /// LoadFailure handler.
    /// </summary>
    public void loadAllAds()
    {
        interstitialAd.load();
        interstitialVideoAd.load();
        rewardedVideoAd.load();
    }

    /// <summary>
    /// Leaves requestType unchanged, and this unit's AdEnded does no dispatch, so no reward flow
    /// follows.
    /// </summary>
    public void showInterstitialAd()
    {
        print("## Loading interstitial ad");
        interstitialAd.show();
    }

    public void showInterstitialVideoAd(string reqType)
    {
        print("## Loading interstitial video");
        // Stored before show so the AdEnded handler can read it when the ad closes.
        requestType = reqType;
        interstitialVideoAd.show();
         
    }

    public void showRewardedVideoAd(string reqType)
    {
        print("## Loading rewarded video");
        requestType = reqType;
        rewardedVideoAd.show();
    }

    /// <summary>
    /// Queries the SDK twice, once for the log and once for the return, so the logged value and the
    /// returned value come from separate calls.
    /// </summary>
    public bool interstitialAdReady()
    {
        print("[YouAppi] interstitial.isAvailable=" + interstitialAd.isAvailable());
        return interstitialAd.isAvailable();
    }

    public bool interstitialVideoReady()
    {
        print("[YouAppi] interstitialVideo.isAvailable=" + interstitialVideoAd.isAvailable());
        return interstitialVideoAd.isAvailable();
    }

    public bool rewardedVideoReady()
    {
        print("[YouAppi] rewardedVideo.isAvailable=" + rewardedVideoAd.isAvailable());
        return rewardedVideoAd.isAvailable();
    }
}
