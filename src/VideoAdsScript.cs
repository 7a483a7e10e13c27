using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using DG.Tweening;

public class VideoAdsScript : MonoBehaviour {
	
	public static VideoAdsScript Instance;
	public GameObject videoAdsWarningPanel;
	public GameObject adsOkButton;
	public Text videoAdsStatusText;
    public GameObject rewardInfoPanel;
	public string requestType;
	
	bool claimReward;

	// Use this for initialization
	void Start () {

		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnClick_RewardedVideoAds(){
        ShowAdsWarningPanel("loading");
        ShowVideoAds("bonus");
    }

	IEnumerator ShowRewardedVideoAds () {
#if UNITY_EDITOR || UNITY_ANDROID
		print("check ads ready");
		if (Advertisement.IsReady()) {
			print("ads is ready");
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			print("show ads");
		} else { 
			yield return new WaitForSeconds(2);
			if (Advertisement.IsReady()) {
				print("ads is ready");
				var options = new ShowOptions { resultCallback = HandleShowResult };
				Advertisement.Show("rewardedVideo", options);
				print("show ads");
			}
		}
#elif UNITY_IOS
		if (Advertisement.IsReady()) {
			print("ads is ready");
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
			print("show ads");
		} else { 
			yield return new WaitForSeconds(2);
			if (Advertisement.IsReady()) {
				print("ads is ready");
				var options = new ShowOptions { resultCallback = HandleShowResult };
				Advertisement.Show("rewardedVideo", options);
				print("show ads");
			}
		}
#endif
	}

    public void ShowVideoAds(string reqType){
        print("check ads ready");
        if (YouAppiScript.Instance.interstitialVideoReady()){
            print("youappi interstitial ads is ready");
            YouAppiScript.Instance.showInterstitialVideoAd(reqType);
            print("youappi interstitial show ads");
        } else if (Advertisement.IsReady()) {
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(options);
            requestType = reqType;
        } else if (YouAppiScript.Instance.rewardedVideoReady()){
            print("youappi reward ads is ready");
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            YouAppiScript.Instance.showRewardedVideoAd(reqType);
            print("youappi reward show ads");
        } else if (Advertisement.IsReady("rewardedVideo")) {
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            YouAppiScript.Instance.loadRewardedVideoAd();
			print("ads is ready");
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
            requestType = reqType;
			print("show ads");
		} else if (GoogleMobileAdsScript.Instance.rewardBasedVideo.IsLoaded()) {
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            YouAppiScript.Instance.loadRewardedVideoAd();
			GoogleMobileAdsScript.Instance.ShowRewardedVideo(reqType);
		} else if (GoogleMobileAdsScript.Instance.interstitialVideo.IsLoaded()){
			gameObject.GetComponent<Button>().interactable = true;
			GoogleMobileAdsScript.Instance.ShowInterstitialVideo(reqType);
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            YouAppiScript.Instance.loadRewardedVideoAd();
		} else {
            YouAppiScript.Instance.LoadInterstitialVideoAd();
            YouAppiScript.Instance.loadRewardedVideoAd();
			switch (reqType) {
			case "bonus":
                ShowAdsWarningPanel("unavailable");
				break;
			case "reveal":
                CrosswordManager.Instance.ShowAdsWarningPanel("unavailable");
				break;
			case "refresh":
                RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("unavailable");
				break;
            case "extend":
                RestockHelp.Instance.ShowAdsWarningPanel("unavailable");
                break;
            case "skip":
                RestockHelp.Instance.ShowAdsWarningPanel("unavailable");
                break;
            case "extendOffer":
                TimeTrialManager.Instance.ShowAdsWarningPanel("unavailable");
                break;
			default:
				break;
			}
		}
    }


	void HandleShowResult(ShowResult result){
		switch (result) {
			case ShowResult.Finished:
			print ("ads finished");
			switch (requestType) {
			case "bonus":
                    ShowRewardInfo();
				break;
			case "reveal":
				CrosswordManager.Instance.RevealLetter();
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
                    TimeTrialManager.Instance.HelpExtendViaAds();
                    break;
			default:
				break;
			}
			break;
			case ShowResult.Skipped:
				print ("ads skipped");
                switch (requestType) {
                    case "bonus":
                        ShowAdsWarningPanel("skipped");
                        break;
                    case "reveal":
                        CrosswordManager.Instance.ShowAdsWarningPanel("skipped");
                        break;
                    case "refresh":
                        RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("skipped");
                        break;
                    case "extend":
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                        break;
                    case "skip":
                        RestockHelp.Instance.ShowAdsWarningPanel("skipped");
                        break;
                    case "extendOffer":
                        TimeTrialManager.Instance.ShowAdsWarningPanel("skipped");
                        break;
                default:
                    break;
                }
			break;
			case ShowResult.Failed:
				print ("ads error");
                switch (requestType) {
                    case "bonus":
                        ShowAdsWarningPanel("failed");
                        break;
                    case "reveal":
                        CrosswordManager.Instance.ShowAdsWarningPanel("failed");
                        break;
                    case "refresh":
                        RefreshTimeTrialPanel.Instance.ShowAdsWarningPanel("failed");
                        break;
                    case "extend":
                        RestockHelp.Instance.ShowAdsWarningPanel("failed");
                        break;
                    case "skip":
                        RestockHelp.Instance.ShowAdsWarningPanel("failed");
                        break;
                    case "extendOffer":
                        TimeTrialManager.Instance.ShowAdsWarningPanel("failed");
                        break;
                default:
                    break;
                }
			break;
		}
	}

    public void ShowAdsWarningPanel(string status){
        switch (status){
            case "loading":
                videoAdsStatusText.text = "Memuat iklan";
                adsOkButton.SetActive(false);
                rewardInfoPanel.SetActive(false);
                break;
            case "skipped":
                videoAdsStatusText.text = "Harap tonton sampai selesai!";
                adsOkButton.SetActive(true);
                rewardInfoPanel.SetActive(false);
                break;
            case "reward":
                videoAdsStatusText.text = string.Empty;
                rewardInfoPanel.SetActive(true);
                adsOkButton.SetActive(true);
                break;
            case "unavailable":
                videoAdsStatusText.text = "Iklan belum tersedia";
                adsOkButton.SetActive(true);
                rewardInfoPanel.SetActive(false);
                break;
            case "failed":
                videoAdsStatusText.text = "Iklan error";
                adsOkButton.SetActive(true);
                rewardInfoPanel.SetActive(false);
                break;
        }

		GlobalScript.Instance.panelActive = true;
		
		videoAdsWarningPanel.SetActive(true);
		
		videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
		videoAdsWarningPanel.GetComponent<Image>().DOFade(0, 0.2f).From();
		this.videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
		this.videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).From().SetDelay(0).SetEase(Ease.OutBack);
    }

    public void ShowRewardInfo(){
        ShowAdsWarningPanel("reward");
        claimReward = true;
    }

	public void CloseAdsWarningPanel()
	{
		Vector3 pos = this.videoAdsWarningPanel.transform.GetChild(0).localPosition;
		float currentAlpha = videoAdsWarningPanel.GetComponent<Image>().color.a;

		videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
		videoAdsWarningPanel.GetComponent<Image>().DOFade(0, 0.2f);
		this.videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
		this.videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).SetDelay(0).SetEase(Ease.InBack).OnComplete(() => {
			this.videoAdsWarningPanel.SetActive(false);
			this.videoAdsWarningPanel.transform.GetChild(0).localPosition = pos;
			videoAdsWarningPanel.GetComponent<Image>().color = new Color(0,0,0, currentAlpha);

			GlobalScript.Instance.panelActive = false;

			if (claimReward){
				GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinRewardedVideo);
				claimReward = false;
				AnalyticsManager.Instance.LogRewardedVideo();
			}
		});
	}
}
