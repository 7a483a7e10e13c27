/*
 * Drives the in-app purchase panel. It reads the "noad" and "promoIAP" flags from PlayerPrefs to
 * decide which store items can still be bought and how their price panels are tinted. It also
 * slides the panel in and out with DOTween while setting GlobalScript.Instance.panelActive.
 * Purchase callbacks write those flags, so later refreshes from Start, ShowPanel or
 * CheckItemSpesial show bought items as disabled. OnPurchaseSuccess credits coins, and
 * LogAnalytics updates the bought item, removes banners for the ad-removal product and logs
 * purchases priced at 3000 or more.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;

public class IapManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Start, so it stays null until this component's Start has
    /// run.
    /// </summary>
    public static IapManager Instance;

    /// <summary>
    /// Must carry an Image and have at least one child, because the show and close methods fade
    /// GetComponent&lt;Image&gt;() and move GetChild(0).
    /// </summary>
    public GameObject iapPanel;
    
    [Header("Promo Pembelian Pertama")]
    public GameObject firstBuyRibbon;
    public Text timerPromo;
    /// <summary>
    /// lontongTexts and bonusLontongTexts are always toggled as opposites, so exactly one group is
    /// visible depending on whether the first-buy promo is on.
    /// </summary>
    public GameObject[] lontongTexts;
    public GameObject[] bonusLontongTexts;

    [Header("Item Special")]
    public Button promoItem;
    public Image promoPanel;
    public Image promoPricePanel;
    public Text promoText;
    public Text removeAdsText;

    [Header("Item Hapus Iklan")]
    public Button removeAdsItem;
    public Image removeAdsPanel;
    public Image removeAdsPricePanel;
    public Color promoEnableColor;
    public Color promoDisableColor;

    public GameObject bottomAd;

    void Start()
    {
        Instance = this;
        
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install counts as not ad-free
        // and shows the banner.
        bottomAd.SetActive(PlayerPrefs.GetInt("noad") == 0);

        CheckItemSpesial();

		removeAdsItem.interactable = PlayerPrefs.GetInt("noad") == 0;
		removeAdsPanel.enabled = PlayerPrefs.GetInt("noad") == 1;
		removeAdsPricePanel.color = PlayerPrefs.GetInt("noad") == 0 ? promoEnableColor : promoDisableColor;

        // At startup the promo ribbon follows isPromo, while ShowPanel and ShowPanelHorizontally
        // use firstBuyPromoTimer > 0 instead.
        firstBuyRibbon.SetActive(GlobalScript.Instance.isPromo);
        foreach (GameObject go in bonusLontongTexts) { go.SetActive(GlobalScript.Instance.isPromo); }
        foreach (GameObject go in lontongTexts) { go.SetActive(!GlobalScript.Instance.isPromo); }
    }

    void CheckItemSpesial()
    {
        // A flag value of 1 marks the special item as bought, as written by LogAnalytics; 0 or a
        // missing key keeps it purchasable.
        promoItem.interactable = PlayerPrefs.GetInt("promoIAP") == 0;
        promoPanel.enabled = PlayerPrefs.GetInt("promoIAP") == 1;
        promoText.text = PlayerPrefs.GetInt("promoIAP") == 0 ? "SPESIAL" : "TERBELI";
        promoPricePanel.color = PlayerPrefs.GetInt("promoIAP") == 0 ? promoEnableColor : promoDisableColor;
    }

    void Update()
    {
        // Escape closes the panel only while it is visible in the hierarchy.
        if (iapPanel.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape)) { ClosePanel(); }
    }

    public void CheatAddCoin(int coin)
    {
        GlobalScript.Instance.AddCoin(coin);
    }

    public void CheatAddGift(int gift)
    {
        GlobalScript.Instance.AddGift(gift);
    }

    public void ShowPanel()
    {
        GlobalScript.Instance.panelActive = true;

        iapPanel.SetActive(true);

        // DOComplete(true) jumps any running tween on this target to its end and fires its
        // callbacks before the new tween starts.
        iapPanel.GetComponent<Image>().DOComplete(true);
        // From() fades from alpha 0 up to the Image's current alpha, which the close methods
        // restore after hiding.
        iapPanel.GetComponent<Image>().DOFade(0, 0.2f).From();
        this.iapPanel.transform.GetChild(0).DOComplete(true);
        // From() starts the content 1000 units below its resting local position and eases it back
        // with an OutBack overshoot over 0.2 s.
        this.iapPanel.transform.GetChild(0).DOLocalMoveY(-1000f, 0.2f).From().SetDelay(0).SetEase(Ease.OutBack);

        CheckItemSpesial();

        removeAdsItem.interactable = PlayerPrefs.GetInt("noad") == 0;
		removeAdsPanel.enabled = PlayerPrefs.GetInt("noad") == 1;
		removeAdsPricePanel.color = PlayerPrefs.GetInt("noad") == 0 ? promoEnableColor : promoDisableColor;

        // While firstBuyPromoTimer is positive the ribbon and bonus texts show; at 0 or below the
        // regular texts show instead.
        firstBuyRibbon.SetActive(GlobalScript.Instance.firstBuyPromoTimer > 0);
        foreach (GameObject go in bonusLontongTexts) { go.SetActive(GlobalScript.Instance.firstBuyPromoTimer > 0); }
        foreach (GameObject go in lontongTexts) { go.SetActive(GlobalScript.Instance.firstBuyPromoTimer <= 0); }
    }

    public void ShowPanelHorizontally()
    {
        GlobalScript.Instance.panelActive = true;

        iapPanel.SetActive(true);

        iapPanel.GetComponent<Image>().DOComplete(true);
        iapPanel.GetComponent<Image>().DOFade(0, 0.2f).From();
        this.iapPanel.transform.GetChild(0).DOComplete(true);
        // Slides in from Screen.width units to the left after a 0.2 s delay, so the movement
        // begins as the backdrop fade ends.
        this.iapPanel.transform.GetChild(0).DOLocalMoveX(-Screen.width, 0.2f).From().SetDelay(0.2f).SetEase(Ease.OutBack);

        CheckItemSpesial();

        removeAdsItem.interactable = PlayerPrefs.GetInt("noad") == 0;
		removeAdsPanel.enabled = PlayerPrefs.GetInt("noad") == 1;
		removeAdsPricePanel.color = PlayerPrefs.GetInt("noad") == 0 ? promoEnableColor : promoDisableColor;

        firstBuyRibbon.SetActive(GlobalScript.Instance.firstBuyPromoTimer > 0);
        foreach (GameObject go in bonusLontongTexts) { go.SetActive(GlobalScript.Instance.firstBuyPromoTimer > 0); }
        foreach (GameObject go in lontongTexts) { go.SetActive(GlobalScript.Instance.firstBuyPromoTimer <= 0); }
    }


    public void ClosePanel()
    {
        // Position and alpha are saved before the tweens change them so the callback can restore
        // them. For example, a backdrop alpha of 0.8 fades to 0 and is then set back to black at
        // 0.8, ready for the next From() tween.
        Vector3 pos = this.iapPanel.transform.GetChild(0).localPosition;
        float currentAlpha = iapPanel.GetComponent<Image>().color.a;

        iapPanel.GetComponent<Image>().DOComplete(true);
        iapPanel.GetComponent<Image>().DOFade(0, 0.2f);
        this.iapPanel.transform.GetChild(0).DOComplete(true);
        this.iapPanel.transform.GetChild(0).DOLocalMoveY(-1000f, 0.2f).SetDelay(0).SetEase(Ease.InBack).OnComplete(() => {
            this.iapPanel.SetActive(false);
            this.iapPanel.transform.GetChild(0).localPosition = pos;
            iapPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);

            // panelActive is cleared only after the 0.2 s close animation finishes.
            GlobalScript.Instance.panelActive = false;
        });
    }

    public void ClosePanelHorizontally()
    {
        Vector3 pos = this.iapPanel.transform.GetChild(0).localPosition;
        float currentAlpha = iapPanel.GetComponent<Image>().color.a;

        iapPanel.GetComponent<Image>().DOComplete(true);
        iapPanel.GetComponent<Image>().DOFade(0, 0.2f);
        this.iapPanel.transform.GetChild(0).DOComplete(true);
        this.iapPanel.transform.GetChild(0).DOLocalMoveX(-Screen.width, 0.2f).SetDelay(0).SetEase(Ease.InBack).OnComplete(() => {
            this.iapPanel.SetActive(false);
            this.iapPanel.transform.GetChild(0).localPosition = pos;
            iapPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
            GlobalScript.Instance.panelActive = false;
        });
    }

    /// <summary>
    /// Plays the same close animation, then calls ShowPanel in its callback, so the panel reopens
    /// with flags freshly read from PlayerPrefs.
    /// </summary>
    public void ReshowPanel(){
        Vector3 pos = this.iapPanel.transform.GetChild(0).localPosition;
        float currentAlpha = iapPanel.GetComponent<Image>().color.a;

        iapPanel.GetComponent<Image>().DOComplete(true);
        iapPanel.GetComponent<Image>().DOFade(0, 0.2f);
        this.iapPanel.transform.GetChild(0).DOComplete(true);
        this.iapPanel.transform.GetChild(0).DOLocalMoveY(-1000f, 0.2f).SetDelay(0).SetEase(Ease.InBack).OnComplete(() => {
            this.iapPanel.SetActive(false);
            this.iapPanel.transform.GetChild(0).localPosition = pos;
            iapPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
            GlobalScript.Instance.panelActive = false;
            ShowPanel();
        });
    }

	public void OnPurchaseSuccess(int coin) {
        SoundEffectsHelper.Instance.MakePurchaseSound();
        // Example: coin 100 while isPromo is true adds 200.
        if (GlobalScript.Instance.isPromo) { GlobalScript.Instance.AddCoin(coin*2); }
        else { GlobalScript.Instance.AddCoin(coin); }

        // Every successful purchase sets freeInterstitial to 10.
        GlobalScript.Instance.freeInterstitial = 10;
	}

    /// <summary>
    /// Besides logging, this persists the bought state of the two special products and disables
    /// their items at once.
    /// </summary>
    public void LogAnalytics(IAPButton iapButton) {
		string item = iapButton.productId;

        if (iapButton.productId == "lontongx2.v2")
        {
            PlayerPrefs.SetInt("promoIAP", 1);
            promoItem.interactable = false;
            promoPanel.enabled = true;
            promoText.text = "TERBELI";
            promoPricePanel.color = promoDisableColor;
        }
        else if (iapButton.productId == "removeads")
        {
            PlayerPrefs.SetInt("noad", 1);
            removeAdsItem.interactable = false;
            removeAdsPanel.enabled = true;
            removeAdsPricePanel.color = promoDisableColor;
            GlobalScript.Instance.adFree = true;
            bottomAd.SetActive(false);
            // Each network's banner is destroyed only when that network's script instance exists.
            if (GoogleMobileAdsScript.Instance != null) { GoogleMobileAdsScript.Instance.bannerView.Destroy(); }
            if (FacebookAds.Instance != null) { FacebookAds.Instance.DestroyBanner(); }
        }

        print("beli IAP " + IAPButton.IAPButtonStoreManager.Instance.GetProduct(iapButton.productId).metadata.localizedPrice);
        // The localized price is cast to int, dropping any fraction, so 2999.99 becomes 2999 and
        // is not logged, while 3000 and above is.
        int price = (int)IAPButton.IAPButtonStoreManager.Instance.GetProduct(iapButton.productId).metadata.localizedPrice;
        if (price >= 3000) { AnalyticsManager.Instance.LogBuyIAP(item, price); }
	}
}
