/*
 * Runs the AdMob banner, a standard interstitial, an interstitial video and a rewarded video, and
 * turns a finished video into one of the game's rewards. Start keeps a single instance, requests
 * each ad and hooks the shared rewarded-video events. A caller picks the reward by passing a
 * request type to ShowInterstitialVideo or ShowRewardedVideo. That type is stored in requestType
 * and read by the matching closed handler, which calls into CrosswordManager, RestockHelp or the
 * other panels. The rewardClaimed flag ties the rewarded-video events together: the rewarded
 * handler sets it, the closed handler reads it, and each new load clears it.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleMobileAdsScript : MonoBehaviour {

	public static GoogleMobileAdsScript Instance;
	/// <summary>
	/// Public because FacebookAds destroys this banner once its own banner loads, so only one
	/// bottom banner stays on screen.
	/// </summary>
	public BannerView bannerView;
	public InterstitialAd interstitial;
	public InterstitialAd interstitialVideo;
	public RewardBasedVideoAd rewardBasedVideo;
	public bool isInitialized;
	/// <summary>
	/// True once the current video counts as watched; false again after each rewarded-video load
	/// and before each rewarded show.
	/// </summary>
	public bool rewardClaimed;
	/// <summary>
	/// Key the closed handlers switch on: "bonus", "reveal", "refresh", "extend", "skip" or
	/// "extendOffer"; any other value grants nothing.
	/// </summary>
	public string requestType;

	// Use this for initialization
	void Start () {
		print ("start admob");
		// A second copy destroys itself and returns before subscribing, so the handlers attach to
		// the shared rewarded-video object only once; extra subscriptions would run each closed
		// handler, and its reward, several times.
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy (gameObject);
			return;
		}

		CheckBanner ();
		// On a fresh instance interstitial is null, so this requests one unless the player is
		// ad-free; the interstitial video and rewarded video below still load for ad-free players.
		if (interstitial == null || !interstitial.IsLoaded ()) {
			if (!GlobalScript.Instance.adFree) {
				RequestInterstitial ();
			}
		}
		if (interstitialVideo == null || !interstitialVideo.IsLoaded ()) {
			RequestInterstitialVideo ();
		}

		// RewardBasedVideoAd.Instance is the plugin's single shared object, so one loaded video
		// serves every reward type.
		rewardBasedVideo = RewardBasedVideoAd.Instance;
		rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;
		if (!rewardBasedVideo.IsLoaded ()) {
			RequestRewardedVideo ();
		}

		DontDestroyOnLoad (gameObject);

	}

	private void InitializeAds() {
		print ("start ad");
		string adId = "YOUR_ADMOB_APP_ID";
		// isInitialized keeps MobileAds.Initialize to one run per instance.
		if (!isInitialized) {
			MobileAds.Initialize(adId);
			isInitialized = true;
			print ("initialize ads");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void CheckBanner () {
		// GlobalScript.isAdmobRequested is set by RequestBanner, so later calls (including the one
		// FacebookAds makes when its banner fails) issue no request while that flag is true.
		if (!GlobalScript.Instance.isAdmobRequested && !GlobalScript.Instance.adFree) {
			RequestBanner ();
		}
	}

	private void RequestBanner()
	{
		string adId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
		print ("[Admob] Request Banner");

		// The previous banner is destroyed before a new one is built, so two AdMob banners never
		// overlap at the bottom.
		if (bannerView != null) {
			bannerView.Destroy();
		}
		
		bannerView = new BannerView(adId, AdSize.Banner, AdPosition.Bottom);
		
		// Called when an ad request has successfully loaded.
		bannerView.OnAdLoaded += this.HandleOnBannerAdLoaded;
		// Called when an ad request failed to load.
		bannerView.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;
		// Called when an ad is shown.
		bannerView.OnAdOpening += this.HandleOnBannerAdOpened;
		// Called when the user is returned from the app after an ad click.
		bannerView.OnAdClosed += this.HandleOnBannerAdClosed;
		// Called when the ad click caused the user to leave the application.
		bannerView.OnAdLeavingApplication += this.HandleOnBannerAdLeavingApplication;
		
		AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
		bannerView.LoadAd(request);
		// The flag is set straight after LoadAd, before the result is known, so CheckBanner will
		// not retry even if this load fails.
		GlobalScript.Instance.isAdmobRequested = true;
	}
	
	private void RequestInterstitial()
	{
		string adId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
		
		interstitial = new InterstitialAd(adId);
		AdRequest request = new AdRequest.Builder().AddTestDevice("YOUR_TEST_DEVICE_ID").Build();
		// Called when an ad request has successfully loaded.
		interstitial.OnAdLoaded += HandleOnAdLoaded;
		// Called when an ad request failed to load.
		interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
		// Called when an ad is shown.
		interstitial.OnAdOpening += HandleOnAdOpened;
		// Called when the user is returned from the app after an ad click.
		interstitial.OnAdClosed += HandleOnAdClosed;
		// Called when the ad click caused the user to leave the application.
		interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
		
		interstitial.LoadAd (request);
	}

	public void ShowInterstitial() {
		print ("Show Admob Interstitial");
		// Shows nothing when not loaded and requests nothing here; a new interstitial is requested
		// only from HandleOnAdClosed.
		if (interstitial.IsLoaded()) {
			interstitial.Show ();
		}
	}
	
	private void RequestInterstitialVideo()
	{
		string adId = "YOUR_ADMOB_INTERSTITIAL_VIDEO_AD_UNIT_ID";
		
		interstitialVideo = new InterstitialAd(adId);
		AdRequest request = new AdRequest.Builder().Build();
		// Called when an ad request has successfully loaded.
		interstitialVideo.OnAdLoaded += HandleOnVideoAdLoaded;
		// Called when an ad request failed to load.
		interstitialVideo.OnAdFailedToLoad += HandleOnVideoAdFailedToLoad;
		// Called when an ad is shown.
		interstitialVideo.OnAdOpening += HandleOnVideoAdOpened;
		// Called when the user is returned from the app after an ad click.
		interstitialVideo.OnAdClosed += HandleOnVideoAdClosed;
		// Called when the ad click caused the user to leave the application.
		interstitialVideo.OnAdLeavingApplication += HandleOnVideoAdLeavingApplication;
		
		interstitialVideo.LoadAd (request);
	}
	
	public void ShowInterstitialVideo(string reqType) {
		if (interstitialVideo.IsLoaded()) {
			// requestType changes only when the video really shows, so an unloaded video leaves
			// the previous type in place.
			requestType = reqType;
			interstitialVideo.Show ();
			print ("Show Interstitial " + reqType);
		}
	}

	public void RequestRewardedVideo() {
		string adId = "YOUR_ADMOB_REWARDED_VIDEO_AD_UNIT_ID";
		AdRequest request = new AdRequest.Builder().Build();
		// Every load clears rewardClaimed, so the next video must raise OnAdRewarded again before
		// its close pays out.
		rewardBasedVideo.LoadAd(request, adId);
		rewardClaimed = false;
	}
	
	public void ShowRewardedVideo(string reqType) {
		if (rewardBasedVideo.IsLoaded()) {
			requestType = reqType;
			// A claim left by an interstitial video must not pay for this one.
			rewardClaimed = false;
			rewardBasedVideo.Show();
			print ("Show Rewarded Video " + reqType);
		}
	}
	
	#region banner callback handlers
	
	public void HandleOnBannerAdLoaded(object sender, System.EventArgs args)
	{
		print("[Admob] HandleAdLoaded event received");
	}
	
	public void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("[Admob] HandleFailedToReceiveAd event received with message: "
		              + args.Message);
	}
	
	public void HandleOnBannerAdOpened(object sender, System.EventArgs args)
	{
		print("[Admob] HandleAdOpened event received");
	}
	
	public void HandleOnBannerAdClosed(object sender, System.EventArgs args)
	{
		print("[Admob] HandleAdClosed event received");
	}
	
	public void HandleOnBannerAdLeavingApplication(object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}
	#endregion

	#region interstitial callback handlers
	
	public void HandleOnAdLoaded(object sender, System.EventArgs args)
	{
		print("HandleAdLoaded event received");
	}
	
	public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: "
		              + args.Message);
	}
	
	public void HandleOnAdOpened(object sender, System.EventArgs args)
	{
		print("HandleAdOpened event received");
		
	}
	
	public void HandleOnAdClosed(object sender, System.EventArgs args)
	{
		print("HandleAdClosed event received");
		// An AdMob interstitial object shows only once, so the closed one is destroyed and a fresh
		// one is requested for the next ShowInterstitial.
		interstitial.Destroy();
		RequestInterstitial ();
	}
	
	public void HandleOnAdLeavingApplication(object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}
	#endregion

	#region interstitialvideo callback handlers
	
	public void HandleOnVideoAdLoaded(object sender, System.EventArgs args)
	{
		print("HandleAdLoaded event received");
	}
	
	public void HandleOnVideoAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleFailedToReceiveAd event received with message: "
		              + args.Message);
	}
	
	public void HandleOnVideoAdOpened(object sender, System.EventArgs args)
	{
		print("HandleAdOpened event received");
		
	}
	
	public void HandleOnVideoAdClosed(object sender, System.EventArgs args)
	{
		print("HandleAdClosed event received");
		interstitialVideo.Destroy();
		RequestInterstitialVideo ();

		// An interstitial video pays on every close with no watch check, e.g.
		// ShowInterstitialVideo("reveal") then close calls CrosswordManager.RevealLetter; the flag
		// it sets is cleared by ShowRewardedVideo before the next rewarded video.
		rewardClaimed = true;
		switch (requestType) {
			case "bonus":
				VideoAdsScript.Instance.ShowRewardInfo ();
				break;
			case "reveal":
				CrosswordManager.Instance.RevealLetter ();
				break;
			case "refresh":
				RefreshTimeTrialPanel.Instance.RefreshViaAds();
				break;
			case "extend":
				RestockHelp.Instance.RestockExtendAds();
				break;
			case "skip":
				RestockHelp.Instance.RestockSkipAds();
				break;
			case "extendOffer":
				TimeTrialManager.Instance.HelpExtendViaAds ();
				break;
			default:
				break;
		}
	}
	
	public void HandleOnVideoAdLeavingApplication(object sender, System.EventArgs args)
	{
		print("HandleAdLeftApplication event received");
	}
	#endregion

	#region RewardBasedVideo callback handlers
	
	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoLoaded event received");
	}
	
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		print("HandleRewardBasedVideoFailedToLoad event received with message: "
		              + args.Message);
	}
	
	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted (object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoStarted event received");
	}
	
	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoClosed event received");
		// Pays only if the rewarded event came first: after ShowRewardedVideo("skip") a fully
		// watched video sets rewardClaimed, so closing calls RestockSkipAds; closing early leaves
		// it false and shows the "skipped" warning instead.
		switch (requestType) {
			case "bonus":
				if (!rewardClaimed) {
					VideoAdsScript.Instance.ShowAdsWarningPanel("skipped");
				} else {
					VideoAdsScript.Instance.ShowRewardInfo();
				}
				break;
			case "reveal":
				if (!rewardClaimed) {
					CrosswordManager.Instance.ShowAdsWarningPanel("skipped");
				} else {
					CrosswordManager.Instance.RevealLetter();
				}
				break;
			case "refresh":
				if (!rewardClaimed) {
					RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("skipped");
				} else {
					RefreshTimeTrialPanel.Instance.RefreshViaAds();
				}
				break;
			case "extend":
				if (!rewardClaimed) {
					RestockHelp.Instance.ShowAdsWarningPanel("skipped");
					
				} else {
					RestockHelp.Instance.RestockExtendAds();
				}
				break;
			case "skip":
				if (!rewardClaimed) {
					RestockHelp.Instance.ShowAdsWarningPanel("skipped");
					
				} else {
					RestockHelp.Instance.RestockSkipAds();
				}
				break;
			case "extendOffer":
				if (!rewardClaimed) {
					TimeTrialManager.Instance.ShowAdsWarningPanel("skipped");
				} else {
					TimeTrialManager.Instance.HelpExtendViaAds();
				}
				break;
			default:
				break;
		}

		// The reload comes after the switch because RequestRewardedVideo clears rewardClaimed;
		// reloading first would make every close read as skipped.
		RequestRewardedVideo ();

	}
	
	public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
		print("HandleRewardBasedVideoRewarded event received for "
		              + amount.ToString() + " " + type);
		// Only marks the video as watched; the reward itself is granted in
		// HandleRewardBasedVideoClosed, and the event's type and amount are only logged.
		if (!rewardClaimed) {
			rewardClaimed = true;
		}
	}
	
	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
	{
		print("HandleRewardBasedVideoLeftApplication event received");
	}
	#endregion


}
