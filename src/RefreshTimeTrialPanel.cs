/*
 * Drives a popup that resets a time trial event's claimed rewards, paid with either coins or a
 * watched video ad. ShowPanel binds a TimeTrialEvent and slides the popup in. OnClick_PayCoin,
 * CRefresh and the ad result handler each mark the event, call Refresh to clear rewards, save, and
 * move to the right screen, then close. A second warning popup reports ad loading, skips and
 * failures, and the activePanel string tells Update which popup Escape should close. Whether the
 * ad refresh was used is kept in PlayerPrefs under refreshTimeTrialAds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Newtonsoft.Json;

public class RefreshTimeTrialPanel : MonoBehaviour {
	
	public static RefreshTimeTrialPanel Instance;
	public GameObject refreshPanel, payCoinBtn, videoAdsWarningPanel, videoAdButton, adsOkButton;
	public int refreshCost;
	public Text refreshMessageText, refreshCostText, videoAdsStatusText;

	[NonSerialized]
	public bool isVideoAds, isRefreshed;
	public int refreshTimeTrialAds;

	[NonSerialized]
	public string activePanel;
	public enum PanelStatus {
		loadVideoAds,
		videoAdsSkipped,
		videoAdsUnavailable
	}
	public RefreshTimeTrialPanel.PanelStatus activePanelEnum;

	public TimeTrialEvent ttEvent;

	void Start () {
		Instance = this;
		refreshCostText.text = refreshCost.ToString();
		refreshTimeTrialAds = PlayerPrefs.GetInt("refreshTimeTrialAds");
		videoAdButton.SetActive(!ttEvent.isRefreshAds);

		if(TimeTrialManager.Instance != null) {
			refreshMessageText.text = "Hadiah sudah diklaim. Perbarui dengan";
		}
	}

	void Update () {
		refreshTimeTrialAds = PlayerPrefs.GetInt("refreshTimeTrialAds");
		// GetInt returns 0 for a missing key, so isVideoAds is true on a fresh install and turns
		// false the frame after an ad refresh writes 1.
		isVideoAds = PlayerPrefs.GetInt("refreshTimeTrialAds") == 0;

		if(Input.GetKeyUp (KeyCode.Escape) && refreshPanel.activeInHierarchy && GlobalScript.Instance.panelActive) {
			// Escape closes the main popup in state refreshPanel, or closes the warning in a
			// skipped or unavailable state and returns to refreshPanel. While an ad loads, the
			// state is loadVideoAds, which no case matches, so Escape does nothing then.
			switch(activePanel) {
				case "refreshPanel":
					ClosePanel();
					break;

				case "videoAdsSkipped":
				case "videoAdsUnavailable":
					CloseAdsWarningPanel();
					activePanel = "refreshPanel";
					break;
			}
		}
	}

	public void ShowPanel(TimeTrialEvent tte) {
		ttEvent = tte;
		isRefreshed = false;
		// The cost is read from the event, so a raise made by OnClick_PayCoin shows the next time
		// the popup opens; the ad button stays hidden once this event has been refreshed with an
		// ad.
		refreshCost = ttEvent.refreshCost;
		refreshCostText.text = refreshCost.ToString();
		videoAdButton.SetActive(!ttEvent.isRefreshAds);

		if(TimeTrialManager.Instance != null) {
			refreshMessageText.text = "Hadiah sudah diklaim. \nPerbarui dengan";

			// After the message changes, toggling the text and its parent and forcing canvas and
			// layout updates makes the UI size itself to the new text in this frame.
			Canvas.ForceUpdateCanvases();

			refreshMessageText.gameObject.SetActive(false);
			refreshMessageText.gameObject.SetActive(true);

			refreshMessageText.transform.parent.gameObject.SetActive(false);
			refreshMessageText.transform.parent.gameObject.SetActive(true);

			LayoutRebuilder.ForceRebuildLayoutImmediate(refreshMessageText.GetComponentInParent<RectTransform>());

			Canvas.ForceUpdateCanvases();
		}

		GlobalScript.Instance.panelActive = true;
		activePanel = "refreshPanel";
		refreshPanel.SetActive(true);
		refreshPanel.GetComponent<Image>().DOComplete();

		refreshPanel.GetComponent<Image>().DOFade(0.0f, 0.2f).From();
		refreshPanel.transform.GetChild(0).DOComplete();
		// From() slides the inner panel up from y -1280 to its current local position with
		// snapping on, while the backdrop fades in from transparent.
		refreshPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);

		Canvas.ForceUpdateCanvases();

		refreshMessageText.gameObject.SetActive(false);
		refreshMessageText.gameObject.SetActive(true);

		refreshMessageText.transform.parent.gameObject.SetActive(false);
		refreshMessageText.transform.parent.gameObject.SetActive(true);

		LayoutRebuilder.ForceRebuildLayoutImmediate(refreshMessageText.GetComponentInParent<RectTransform>());

		Canvas.ForceUpdateCanvases();
	}

	public void ClosePanel() {
		GlobalScript.Instance.panelActive = false;

		// Closing without refreshing in the time trial scene stores the moment as a sortable "s"
		// timestamp under lastSuggestRefresh.
		if(TimeTrialManager.Instance != null && !isRefreshed) {
			PlayerPrefs.SetString("lastSuggestRefresh", System.DateTime.Now.ToString("s"));
		}

		// Position and alpha are put back after hiding so the next From() in ShowPanel ends at the
		// resting layout.
		Vector3 pos = refreshPanel.transform.GetChild(0).localPosition;
		float currentAlpha = refreshPanel.GetComponent<Image>().color.a;

		refreshPanel.GetComponent<Image>().DOComplete();
		refreshPanel.GetComponent<Image>().DOFade(0.0f, 0.2f);

		refreshPanel.transform.GetChild(0).DOComplete();
		refreshPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).
			OnComplete(() => {
				refreshPanel.SetActive(false);
				refreshPanel.transform.GetChild(0).localPosition = pos;
				refreshPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, currentAlpha);
			});
	}

	public void Refresh() {
		isRefreshed = true;

		//save refresh claim
		for(int a = 0; a < 3; a++) {
			// Only the first three rewards are unclaimed, so rewards needs at least three entries;
			// lastScores is reset and the event saved once per pass.
			ttEvent.rewards[a].isClaimed = false;
			ttEvent.lastScores = 0;

			//save
			SavePlayerPrefs();
		}

		//pindah ke menu level
		if(LevelManager.Instance != null) {
			// Whichever manager exists decides where to go. Both level menus rebuild the reward
			// display and load their scene, while the time trial scene regenerates its collect
			// view and closes the popup. If several exist, each branch runs.
			LevelManager.Instance.ttButton.SetRewardObjects();
			SceneManager.LoadScene("SelectLevel");
		}

		if(TimeTrialLevelManager.Instance != null) {
			TimeTrialLevelManager.Instance.ttButton.SetRewardObjects();
			SceneManager.LoadScene("SelectLevelTimeTrial");
		}

		if(TimeTrialManager.Instance != null) {
			TimeTrialManager.Instance.GenerateRefreshCollect();
			ClosePanel();
		}
	}

	public void RefreshViaAds() {
		// The ad refresh is recorded in PlayerPrefs at once, while the coroutine applies it to the
		// event.
		StartCoroutine(CRefresh());

		PlayerPrefs.SetString("lastRefreshTimeTrialAds",System.DateTime.Now.ToString("s"));
		PlayerPrefs.SetInt("refreshTimeTrialAds",1);
	}

	IEnumerator CRefresh() {
		CloseAdsWarningPanel();
        // The 0.3 second wait lets the warning's 0.2 second close tween finish before the refresh
        // and main close run.
        yield return new WaitForSeconds(0.3f);

        AnalyticsManager.Instance.LogPlayAds();
        if (ttEvent.isSpecial) {
			AnalyticsManager.Instance.LogTimeTrialRefresh(0,"iklan",true);
		} else {
			AnalyticsManager.Instance.LogTimeTrialRefresh(ttEvent.id,"iklan",false);
		}

		ttEvent.lastRefreshAdsDate = System.DateTime.Now;
		ttEvent.isRefreshAds = true;
		Refresh();
		videoAdButton.SetActive(false);
		ClosePanel();
	}

	public void OnClick_PayCoin() {
		if(GlobalScript.Instance.coinCurrent >= refreshCost) {
			GlobalScript.Instance.SpendCoin(refreshCost);

			if(ttEvent.isSpecial) {
				AnalyticsManager.Instance.LogTimeTrialRefresh(0, "koin", true);
			} else {
				AnalyticsManager.Instance.LogTimeTrialRefresh(ttEvent.id, "koin", false);
			}

			// The cost raise comes before Refresh, whose save writes the event back, so it
			// persists; a cost of 50 becomes 60 for the next refresh.
			ttEvent.lastRefreshCoinDate = System.DateTime.Now;
			//10/11/18 update: update refresh cost, untuk cegah user refresh repeat, jika koin tak habis
			ttEvent.refreshCost += 10;

			Refresh(); //need refresh attributes
			ClosePanel();
		} else {
			// Without enough coins nothing is spent; the popup closes and the purchase panel opens
			// instead.
			ClosePanel();
			IapManager.Instance.ShowPanel();
		}
	}

    public void OnClick_PayAds() {
		// The loading state hides the OK button and leaves Escape inert; the ad button stays
		// disabled until CloseAdsWarningPanel re-enables it.
		ShowAdsWarningPanel("loading");
		videoAdButton.GetComponent<Button>().interactable = false;

        //show ads
        VideoAdsScript.Instance.ShowVideoAds("refresh");
    }

	void CheckShowVideoAds() {
		videoAdButton.GetComponent<Button>().interactable = false;

		print("check ads ready");
		if(Advertisement.IsReady("rewardedVideo")) {
			print("ads is ready");
			var showOptions = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", showOptions);
			print("show ads");

			videoAdButton.GetComponent<Button>().interactable = true;
		}
		else if(GoogleMobileAdsScript.Instance != null && GoogleMobileAdsScript.Instance.rewardBasedVideo.IsLoaded()) {
			videoAdButton.GetComponent<Button>().interactable = true;
			GoogleMobileAdsScript.Instance.ShowRewardedVideo("refresh");
		}
		else if(Advertisement.IsReady()) {
			var showOptions = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show(showOptions);
			videoAdButton.GetComponent<Button>().interactable = true;
		}
		else if(GoogleMobileAdsScript.Instance != null && GoogleMobileAdsScript.Instance.interstitialVideo.IsLoaded()) {
			videoAdButton.GetComponent<Button>().interactable = true;
			GoogleMobileAdsScript.Instance.ShowInterstitialVideo("refresh");
		}
		else {
			ShowAdsWarningPanel("unavailable");
			videoAdButton.GetComponent<Button>().interactable = true;
		}
	}

	private void HandleShowResult(ShowResult result) {
		switch (result) {
			// A finished ad does the same work as RefreshViaAds and CRefresh, but at once; skips
			// and failures only show the warning and leave the event untouched.
			case ShowResult.Finished:
				print("ads closed");

				CloseAdsWarningPanel();

                PlayerPrefs.SetString("lastRefreshTimeTrialAds", System.DateTime.Now.ToString("s"));
				PlayerPrefs.SetInt("refreshTimeTrialAds", 1);

				if(ttEvent.isSpecial) {
					AnalyticsManager.Instance.LogTimeTrialRefresh(0, "iklan", true);
				} else {
					AnalyticsManager.Instance.LogTimeTrialRefresh(ttEvent.id, "iklan", false);
				}

				ttEvent.lastRefreshAdsDate = System.DateTime.Now;
				ttEvent.isRefreshAds = true;
				Refresh();
				ClosePanel();
				break;
			case ShowResult.Skipped:
				print("ads skipped");
				ShowAdsWarningPanel("skipped");
				break;
			case ShowResult.Failed:
				print("ads error");
				ShowAdsWarningPanel("failed");
				break;
		}
	}

	public void ShowAdsWarningPanel(string status) {
		switch(status) {
			case "loading":
				activePanel = "loadVideoAds";
				videoAdsStatusText.text = "Memuat iklan";
				adsOkButton.SetActive(false);
				break;
			case "skipped":
				activePanel = "videoAdsSkipped";
				videoAdsStatusText.text = "Harap tonton sampai selesai!";
				adsOkButton.SetActive(true);
				break;
			case "unavailable":
				activePanel = "videoAdsUnavailable";
				videoAdsStatusText.text = "Iklan belum tersedia";
				adsOkButton.SetActive(true);
				break;
			case "failed":
				// A failure shares the videoAdsUnavailable state with an unavailable ad, so Escape
				// closes either. An unrecognised status keeps the previous text and state but
				// still shows the popup.
				activePanel = "videoAdsUnavailable";
				videoAdsStatusText.text = "Iklan gagal ditampilkan";
				adsOkButton.SetActive(true);
				break;
		}
		GlobalScript.Instance.panelActive = true;
		videoAdsWarningPanel.SetActive(true);
		videoAdsWarningPanel.GetComponent<Image>().DOComplete();

		videoAdsWarningPanel.GetComponent<Image>().DOFade(0.0f, 0.2f).From();
		videoAdsWarningPanel.transform.GetChild(0).DOComplete();
		videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);
	}

	public void CloseAdsWarningPanel() {
		Vector3 pos = videoAdsWarningPanel.transform.GetChild(0).localPosition;
		float currentAlpha = videoAdsWarningPanel.GetComponent<Image>().color.a;

		videoAdsWarningPanel.GetComponent<Image>().DOComplete();
		videoAdsWarningPanel.GetComponent<Image>().DOFade(0.0f, 0.2f);

		videoAdsWarningPanel.transform.GetChild(0).DOComplete();
		videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).
			OnComplete(() => {
				videoAdsWarningPanel.SetActive(false);
				videoAdsWarningPanel.transform.GetChild(0).localPosition = pos;
				videoAdsWarningPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, currentAlpha);
				// The refresh popup under the warning still counts as an open panel.
				GlobalScript.Instance.panelActive = refreshPanel.activeInHierarchy;
			}
		);
		videoAdButton.GetComponent<Button>().interactable = true;
	}

	public void SavePlayerPrefs() {
		if(ttEvent.isSpecial) {
			// The event is written back at its id in the special or regular collection, and the
			// whole collection is serialized to JSON under that collection's PlayerPrefs key.
			GlobalScript.Instance.specialTimeTrialEvents[ttEvent.id] = ttEvent;
		
			var json = JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents);
			PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, json);
		} else {
			GlobalScript.Instance.timeTrialEvents[ttEvent.id] = ttEvent;
		
			var json = JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);
			PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, json);
		}
	}
}
