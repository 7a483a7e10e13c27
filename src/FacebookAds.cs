using UnityEngine;
using AudienceNetwork;

/// <summary>
/// Facebook Audience Network side of the ads: banner, interstitial and rewarded video, falling back
/// to AdMob through GoogleMobileAdsScript.Instance when its own ad is missing or fails.
/// </summary>
public class FacebookAds : MonoBehaviour {
	public static FacebookAds Instance;
	private AdView adView;
	private InterstitialAd interstitialAd;
	private RewardedVideoAd rewardedVideoAd;
	public bool isInterstitialLoaded;
	public bool isRewardedLoaded;

	void Awake() {

	}

	// Use this for initialization
	void Start () {
		print ("start fbAds");
		// The first instance becomes the singleton and survives scene loads; any later copy
		// destroys itself and returns before DontDestroyOnLoad, so only one object ever owns the
		// ad views.
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);

		print ("load facebook " + GlobalScript.Instance.isFacebookAdsLoaded);
		if (!GlobalScript.Instance.adFree) {
			LoadBanner ();
		}
		LoadInterstitial ();
		LoadRewardedVideo ();
	}
	
	public void LoadBanner() {
		print ("Request FB Banner");
		// Each call builds a fresh AdView and overwrites the field, so the previous view is not
		// disposed here.
		adView = new AdView ("YOUR_FB_BANNER_PLACEMENT_ID", AdSize.BANNER_HEIGHT_50);
		adView.Register(this.gameObject);

		// Set delegates to get notified on changes or when the user interacts with the ad.
		adView.AdViewDidLoad = (delegate() {
			print("[FB Ads] Ad view loaded.");
			// Marks Facebook as the banner source so the AdMob banner is removed below, leaving a
			// single banner at the bottom.
			GlobalScript.Instance.isFacebookAdsLoaded = true;
			adView.Show(AdPosition.BOTTOM);
			if (GoogleMobileAdsScript.Instance != null) {
				GoogleMobileAdsScript.Instance.bannerView.Destroy();
			}
		});
		adView.AdViewDidFailWithError = (delegate(string error) {
			print("[FB Ads] Ad view failed to load with error: " + error);
			// On failure AdMob takes over; CheckBanner only requests when isAdmobRequested is
			// false and the game is not ad free.
			GoogleMobileAdsScript.Instance.CheckBanner();
		});
		adView.AdViewWillLogImpression = (delegate() {
			print("[FB Ads] Ad view logged impression.");
		});
		adView.AdViewDidClick = (delegate() {
			print("[FB Ads] Ad view clicked.");
		});
		
		// Initiate a request to load an ad.
		adView.LoadAd();
	}
	
	void OnDestroy() {
		DestroyBanner ();
		DestroyInterstitial ();
		DestroyRewardedVideo ();
	}

	public void DestroyBanner() {
		if (adView) {
			adView.Dispose ();
		}
	}

	void OnLevelWasLoaded(int level) {
	}

	public void LoadInterstitial() {
		print ("[FB Ads] Loading interstitial ad...");
		interstitialAd = new InterstitialAd ("YOUR_FB_INTERSTITIAL_PLACEMENT_ID");
		interstitialAd.Register(this.gameObject);
		
		// Set delegates to get notified on changes or when the user interacts with the ad.
		interstitialAd.InterstitialAdDidLoad = (delegate() {
			print("[FB Ads] Interstitial ad loaded.");
			// This flag is the only thing ShowInterstitial checks, so it must be set here before a
			// Facebook interstitial can ever be shown.
			isInterstitialLoaded = true;
		});
		interstitialAd.InterstitialAdDidFailWithError = (delegate(string error) {
			print("[FB Ads] Interstitial ad failed to load with error: " + error);
		});
		interstitialAd.InterstitialAdWillLogImpression = (delegate() {
			print("[FB Ads] Interstitial ad logged impression.");
		});
		interstitialAd.InterstitialAdDidClick = (delegate() {
			print("Interstitial ad clicked.");
		});
		
		// Initiate the request to load the ad.
		interstitialAd.LoadAd();
	}

	public void ShowInterstitial() {
		print ("Show Interstitial");
		// The flag is cleared after Show so the same loaded ad is never shown twice; when nothing
		// is loaded the AdMob interstitial is tried instead.
		if (isInterstitialLoaded) {
			print ("Show FB Interstitial");
			interstitialAd.Show();
			isInterstitialLoaded = false;
		} else {
			GoogleMobileAdsScript.Instance.ShowInterstitial();
		}
		// A new load is requested after every call, whether or not anything was shown, so the next
		// request has a chance to be ready.
		LoadInterstitial ();
	}
	
	public void DestroyInterstitial() {
		if (interstitialAd != null) {
			interstitialAd.Dispose ();
		}
	}

	public void LoadRewardedVideo() {
		print("[FB Ads] Loading rewardedVideo ad...");
		rewardedVideoAd = new RewardedVideoAd("YOUR_FB_REWARDED_VIDEO_PLACEMENT_ID");
		rewardedVideoAd.Register(this.gameObject);
		
		// Set delegates to get notified on changes or when the user interacts with the ad.
		rewardedVideoAd.RewardedVideoAdDidLoad = (delegate() {
			print("[FB Ads] RewardedVideo ad loaded.");
			isRewardedLoaded = true;
		});
		rewardedVideoAd.RewardedVideoAdDidFailWithError = (delegate(string error) {
			print("[FB Ads] RewardedVideo ad failed to load with error: " + error);
		});
		// The letter reveal is granted on the impression or on a click, whichever comes first, so
		// one watched video that is also clicked reveals one letter.
		bool isRewarded = false;
		rewardedVideoAd.RewardedVideoAdWillLogImpression = (delegate() {
			print("[FB Ads] RewardedVideo ad logged impression.");
			if (!isRewarded) CrosswordManager.Instance.RevealLetterFB ();
			isRewarded = true;
		});
		rewardedVideoAd.RewardedVideoAdDidClick = (delegate() {
			print("[FB Ads] RewardedVideo ad clicked.");
			if (!isRewarded) CrosswordManager.Instance.RevealLetterFB ();
			isRewarded = true;
		});
		
		// Initiate the request to load the ad.
		rewardedVideoAd.LoadAd();
	}
	
	public void ShowRewardedVideo() {
		// When no video is loaded nothing is shown and no reward fires, but a fresh load is still
		// started.
		if (isRewardedLoaded) {
			rewardedVideoAd.Show();
			isRewardedLoaded = false;
		}
		LoadRewardedVideo ();
	}
	
	public void DestroyRewardedVideo() {
		if (rewardedVideoAd != null) {
			rewardedVideoAd.Dispose ();
		}
	}


}
