/*
 * Runs the restock popups for the skip and extend helps: coin purchases, rewarded-video grants,
 * and a countdown that refills an empty help stock. ShowRestockSkip or ShowRestockExtend points
 * the shared restockPanel, overlayImage and panel fields at one popup. ShowPanel, ClosePanel and
 * the Escape handler then act on whichever popup is current. Purchases go through RestockSkip or
 * RestockExtend, which add to the count in GlobalScript and save it to PlayerPrefs; a finished ad
 * reaches the same methods with cost 0. A second warning popup reports ad loading and failures,
 * and activePanel records which layer Escape should close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Advertisements;

public class RestockHelp : MonoBehaviour{
    /// <summary>
    /// Assigned in Start, so a script that reads it before this object's Start has run sees null.
    /// </summary>
    public static RestockHelp Instance;

    /// <summary>
    /// Public, but ShowRestockSkip and ShowRestockExtend overwrite it; Update, ShowPanel and
    /// ClosePanel act on whichever popup it holds at that moment.
    /// </summary>
    public GameObject restockPanel;
    public GameObject restockSkip;
    public GameObject restockExtend;
    public GameObject videoAdsWarningPanel;
    /// <summary>
    /// Holds the button of the pending ad request. OnClick_PayAds copies videoAdButtonSkip or
    /// videoAdButtonExtend into it, and CloseAdsWarningPanel enables it again.
    /// </summary>
    public GameObject videoAdButton;
    public GameObject videoAdButtonSkip;
    public GameObject videoAdButtonExtend;
    public GameObject adsOkButton;
    public Text videoAdsStatusText;
    public Text textHelpSkipTimer;
    public Text textHelpExtendTimer;

    /// <summary>
    /// Seconds until the next free skip. Update recomputes it only while the stock is 0 and the
    /// skip popup is visible, and sets it to 0 once the date has passed.
    /// </summary>
    public float skipTimer;
    public float extendTimer;
    /// <summary>
    /// Loaded from PlayerPrefs in Start. If the key is missing it stays default(DateTime), so the
    /// first countdown check already sees a past date and grants one help at once.
    /// </summary>
    public DateTime skipNextRechargeDate;
    public DateTime extendNextRechargeDate;

    /// <summary>
    /// Set to restockPanel, loadVideoAds, videoAdsSkipped or videoAdsUnavailable; Update's Escape
    /// handling matches on this string.
    /// </summary>
    public string activePanel;
    public enum PanelStatus{ // Describe video ad panel
        loadVideoAds, //ads logo saat loading ads
        videoAdsSkipped, //ads dilewati user
        videoAdsUnavailable //ads belum ada / siap
    }
    public PanelStatus activePanelEnum;

    /// <summary>
    /// Overlay image and first child of the current restockPanel. Only the Show* methods set them,
    /// so ShowPanel and ClosePanel need one of those methods called first.
    /// </summary>
    private Image overlayImage;
    private Transform panel;
    /// <summary>
    /// Either skip or another value; when an ad reward is paid out, any value other than skip is
    /// treated as extend.
    /// </summary>
    public string adsRequestType;

    void Start(){
        Instance = this;
        if(PlayerPrefs.HasKey(GlobalScript.Instance.helpSkipNextRechargeDataName)){
            skipNextRechargeDate = DateTime.Parse(PlayerPrefs.GetString(GlobalScript.Instance.helpSkipNextRechargeDataName));
        }
        if(PlayerPrefs.HasKey(GlobalScript.Instance.helpExtendNextRechargeDataName)){
            extendNextRechargeDate = DateTime.Parse(PlayerPrefs.GetString(GlobalScript.Instance.helpExtendNextRechargeDataName));
        }
    }

    void Update(){
        if (Input.GetKeyUp(KeyCode.Escape) && 
            restockPanel != null && restockPanel.activeInHierarchy && 
            GlobalScript.Instance.panelActive
        ){ //close panel when button back/escape pressed   
            // While an ad is loading, activePanel is loadVideoAds, which no case matches, so
            // Escape does nothing until the load resolves. The warning cases fall back to
            // restockPanel, so the next Escape closes the popup underneath.
            switch (activePanel) {
                case "restockPanel": 
                    ClosePanel();
                    break;
                case "videoAdsSkipped": 
                    CloseAdsWarningPanel();
                    activePanel = "restockPanel";
                    break;
                case "videoAdsUnavailable": 
                    CloseAdsWarningPanel();
                    activePanel = "restockPanel";
                    break;
           }
        }

        // The countdown runs only while the stock is empty and the skip popup is showing. Example:
        // with 90 s left the text is the Recharge dalam prefix plus the formatted time, with 30 s
        // left it is the time alone, and at 0 or below one skip is granted.
        if(GlobalScript.Instance.totalHelpSkip == 0 && restockSkip.activeInHierarchy){
            TimeSpan timeSpan = skipNextRechargeDate - DateTime.Now;
            skipTimer = (float)timeSpan.TotalSeconds;
            if(skipTimer >= 60.0f){
                textHelpSkipTimer.text = "Recharge dalam " + skipTimer.FormatTimeHMS();
            } else if (skipTimer > 0.0f){
                textHelpSkipTimer.text = skipTimer.FormatTimeHMS();
            } else {
                skipTimer = 0.0f;
                textHelpSkipTimer.text = skipTimer.FormatTimeHMS();
                // The condition required a stock of 0, so after this increment it is 1. The branch
                // stops running from the next frame, and the SetActive below hides the timer text.
                GlobalScript.Instance.totalHelpSkip++;
                PlayerPrefs.SetInt(GlobalScript.Instance.helpSkipDataName, GlobalScript.Instance.totalHelpSkip);
                textHelpSkipTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpSkip == 0);
            }
        }

        // The same countdown for the extend help, using extendNextRechargeDate and its own
        // PlayerPrefs key.
        if(GlobalScript.Instance.totalHelpExtend == 0 && restockExtend.activeInHierarchy){
            TimeSpan timeSpan = extendNextRechargeDate - DateTime.Now;
            extendTimer = (float)timeSpan.TotalSeconds;
            if(extendTimer >= 60.0f){
                textHelpExtendTimer.text = "Recharge dalam " + extendTimer.FormatTimeHMS();
            } else if (extendTimer > 0.0f){
                textHelpExtendTimer.text = extendTimer.FormatTimeHMS();
            } else {
                extendTimer = 0.0f;
                textHelpExtendTimer.text = extendTimer.FormatTimeHMS();
                GlobalScript.Instance.totalHelpExtend++;
                PlayerPrefs.SetInt(GlobalScript.Instance.helpExtendDataName, GlobalScript.Instance.totalHelpExtend);
                textHelpExtendTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpExtend == 0);
            }
        }
    }

    public void ShowRestockSkip(){
        restockPanel = restockSkip;
        overlayImage = restockPanel.GetComponent<Image>();
        // GetChild(0) is used as the sliding content and the popup's own Image as the dimming
        // overlay.
        panel = restockPanel.transform.GetChild(0);
        ShowPanel();
    }

    public void ShowRestockExtend(){
        restockPanel = restockExtend;
        overlayImage = restockPanel.GetComponent<Image>();
        panel = restockPanel.transform.GetChild(0);
        ShowPanel();
    }

    public void ShowPanel(){
        GlobalScript.Instance.panelActive = true;
        activePanel = "restockPanel";
        restockPanel.SetActive(true);
        // DOComplete(true) first jumps any running tween to its end and fires its callbacks, so
        // From() starts from the resting alpha and position rather than a half-finished pose.
        // From() then animates from alpha 0 and y -1280 back to those values.
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0.0f, 0.2f).From();
        panel.DOComplete(true);
        panel.DOLocalMoveY(-1280.0f, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0.0f);
    }

    /// <summary>
    /// Rest position and alpha are captured, once a tween still running has finished, and restored
    /// once hidden, so the next ShowPanel's From() animates back to the same pose. The closing
    /// popup is kept, since opening the other one repoints the fields before this close ends.
    /// </summary>
    public void ClosePanel(){
        GameObject closingPanel = restockPanel;
        Transform closingContent = panel;
        Image closingOverlay = overlayImage;
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0.0f, 0.2f);
        panel.DOComplete(true);
        Vector3 pos = restockPanel.transform.GetChild(0).localPosition;
        float currentAlpha = restockPanel.GetComponent<Image>().color.a;
        panel.DOLocalMoveY(-1280.0f, 0.2f, true).SetEase(Ease.InBack).SetDelay(0.0f)
            .OnComplete(()=>{
                closingPanel.SetActive(false);
                closingContent.localPosition = pos;
                closingOverlay.color = new Color(0.0f,0.0f,0.0f,currentAlpha);
                // The other popup, opened during this close, still counts as an open panel.
                GlobalScript.Instance.panelActive = restockPanel.activeInHierarchy;
            });
    }

    /// <summary>
    /// The popup closes before the price check, so it also closes when the player cannot pay.
    /// Example: with 10 coins and a cost of 14, stock and coins stay unchanged and the IAP panel
    /// opens instead. A cost of 0 passes whenever coinCurrent is not negative and is logged as
    /// iklan.
    /// </summary>
    public void RestockSkip(int cost, int val){
        ClosePanel();
        if(GlobalScript.Instance.coinCurrent >= cost){
            SoundEffectsHelper.Instance.MakePurchaseSound();
            GlobalScript.Instance.totalHelpSkip += val;
            GlobalScript.Instance.SpendCoin(cost);
            PlayerPrefs.SetInt(GlobalScript.Instance.helpSkipDataName, GlobalScript.Instance.totalHelpSkip);
            TimeTrialLevelManager.Instance.SetTexts();
            if(cost > 0){
                AnalyticsManager.Instance.LogTimeTrialBoosterRestock("skip", cost.ToString());
            } else {
                AnalyticsManager.Instance.LogTimeTrialBoosterRestock("skip", "iklan");
            }
        } else {
            IapManager.Instance.ShowPanel();
        }
    }

    /// <summary>
    /// Ad-reward path: closes the warning popup, then grants one skip at cost 0.
    /// </summary>
    public void RestockSkipAds(){
        CloseAdsWarningPanel();
        int cost = 0;
        int val = 1;
        RestockSkip(cost, val);
    }

    /// <summary>
    /// Skip packs: B gives 2 for 14 coins (7 each), C gives 4 for 24 (6 each), D gives 8 for 40 (5
    /// each).
    /// </summary>
    public void RestockSkipB(){
        int cost = 14;
        int val = 2;
        RestockSkip(cost, val);
    }

    public void RestockSkipC(){
        int cost = 24;
        int val = 4;
        RestockSkip(cost, val);
    }

    public void RestockSkipD(){
        int cost = 40;
        int val = 8;
        RestockSkip(cost, val);
    }

    public void RestockExtend(int cost, int val){
        ClosePanel();
        if(GlobalScript.Instance.coinCurrent >= cost){
            SoundEffectsHelper.Instance.MakePurchaseSound();
            GlobalScript.Instance.totalHelpExtend += val;
            GlobalScript.Instance.SpendCoin(cost);
            PlayerPrefs.SetInt(GlobalScript.Instance.helpExtendDataName, GlobalScript.Instance.totalHelpExtend);
            TimeTrialLevelManager.Instance.SetTexts();
            if(cost > 0){
                AnalyticsManager.Instance.LogTimeTrialBoosterRestock("extend", cost.ToString());
            } else {
                AnalyticsManager.Instance.LogTimeTrialBoosterRestock("extend", "iklan");
            }
        } else {
            IapManager.Instance.ShowPanel();
        }
    }

    public void RestockExtendAds(){
        CloseAdsWarningPanel();
        int cost = 0;
        int val = 1;
        RestockExtend(cost, val);
    }

    /// <summary>
    /// One extend for 10 coins; RestockExtendAds grants the same single extend for free.
    /// </summary>
    public void RestockExtendB(){
        int cost = 10;
        int val = 1;
        RestockExtend(cost, val);
    }

    /// <summary>
    /// Any request other than skip selects the extend button. The button stays disabled until
    /// CloseAdsWarningPanel enables it, so repeat taps cannot start a second request while the
    /// loading popup is shown.
    /// </summary>
    public void OnClick_PayAds(string request){
        adsRequestType = request;
        if(request == "skip"){
            videoAdButton = videoAdButtonSkip;
        } else {
            videoAdButton = videoAdButtonExtend;
        }
        ShowAdsWarningPanel("loading");
        videoAdButton.GetComponent<Button>().interactable = false;
        VideoAdsScript.Instance.ShowVideoAds(request);
    }

    //opsi untuk ubah sumber iklan, bisa dari unity ads atau admob
    private void CheckShowVideoAds(){
        // Sources are tried in a fixed order: the Unity rewardedVideo placement, an AdMob rewarded
        // video, the default Unity placement, then an AdMob interstitial. The first one that is
        // ready is shown. Unity ads report back through HandleShowResult, while the AdMob paths
        // are handed adsRequestType instead.
        videoAdButton.GetComponent<Button>().interactable = false;
        print ("check ads ready");
        if (Advertisement.IsReady("rewardedVideo")) {
            print ("ads is ready");
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show("rewardedVideo", options);
            print ("show ads");
            videoAdButton.GetComponent<Button>().interactable = true;
        }else if(GoogleMobileAdsScript.Instance != null && GoogleMobileAdsScript.Instance.rewardBasedVideo.IsLoaded()){
            videoAdButton.GetComponent<Button>().interactable = true;
            GoogleMobileAdsScript.Instance.ShowRewardedVideo(adsRequestType);
        }else if(Advertisement.IsReady()){
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show(options);
            videoAdButton.GetComponent<Button>().interactable = true;
        }else if(GoogleMobileAdsScript.Instance.interstitialVideo.IsLoaded()){
            videoAdButton.GetComponent<Button>().interactable = true;
            GoogleMobileAdsScript.Instance.ShowInterstitialVideo(adsRequestType);
        }else{
            ShowAdsWarningPanel("unavailable");
            videoAdButton.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Finished pays out one help of the requested kind through the cost-0 methods. Skipped and
    /// failed reopen the warning popup with their message. ShowAdsWarningPanel maps failed to
    /// videoAdsUnavailable, so Escape dismisses it the same way as unavailable.
    /// </summary>
    private void HandleShowResult (ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                print("ads closed");
                CloseAdsWarningPanel();
                if(adsRequestType == "skip"){
                    RestockSkipAds();
                } else {
                    RestockExtendAds();
                }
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

    /// <summary>
    /// Loading hides the OK button, which leaves no button to dismiss the popup while waiting. An
    /// unrecognised status changes neither the text nor activePanel but still shows the popup.
    /// </summary>
    public void ShowAdsWarningPanel(string status){
        switch (status) {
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
                activePanel = "videoAdsUnavailable";
                videoAdsStatusText.text = "Iklan gagal ditampilkan";
                adsOkButton.SetActive(true);
                break;
        }

        // The tween setup below works as in ShowPanel: finish any running tween, then animate in
        // from alpha 0 and y -1280.
        GlobalScript.Instance.panelActive = true;
        videoAdsWarningPanel.SetActive(true);
        videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
        videoAdsWarningPanel.GetComponent<Image>().DOFade(0.0f, 0.2f).From();
        videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
        videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280.0f, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0.0f);
    }

    public void CloseAdsWarningPanel(){
        // Position and alpha are saved here and restored after the slide-out, so the next
        // ShowAdsWarningPanel animates back to the same place.
        Vector3 pos = videoAdsWarningPanel.transform.GetChild(0).localPosition;
        float currentAlpha = videoAdsWarningPanel.GetComponent<Image>().color.a;
        videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
        videoAdsWarningPanel.GetComponent<Image>().DOFade(0.0f, 0.2f);
        videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
        videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280.0f, 0.2f, true).SetEase(Ease.InBack).SetDelay(0.0f)
            .OnComplete(()=>{
                videoAdsWarningPanel.SetActive(false);
                videoAdsWarningPanel.transform.GetChild(0).localPosition = pos;
                videoAdsWarningPanel.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,currentAlpha);
                // The restock popup under the warning still counts as an open panel.
                GlobalScript.Instance.panelActive = restockPanel.activeInHierarchy;
            });
        // Runs at once rather than in the callback, so the ad button is usable again while the
        // popup is still sliding out; videoAdButton must already be set.
        videoAdButton.GetComponent<Button>().interactable = true;
    }
}
