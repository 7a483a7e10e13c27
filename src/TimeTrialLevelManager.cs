/*
 * Builds and runs the time-trial selection screen. Start sets the static Instance, creates a
 * TimeTrialButton for each special event of the running event whose package start time has passed
 * and for each regular event, then loads the help recharge dates and refreshes the counters.
 * Update counts down to those dates while a help total is zero and grants one when the time is up.
 * A conversion panel trades bendera or garuda for coins, using DOTween to show and hide it.
 * TimeTrialEvent and TTReward are the serializable records that the buttons and this class persist
 * to PlayerPrefs as JSON.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TimeTrialLevelManager : MonoBehaviour
{
    public static TimeTrialLevelManager Instance;

    public Text textSirup;
    public Text textHelpSkip;
    public Text textHelpExtend;

    public Text textHelpSkipTimer;
    public Text textHelpExtendTimer;
    /// <summary>
    /// Seconds left until the next free help, recomputed each frame while the total is zero.
    /// </summary>
    public float skipTimer;
    public float extendTimer;

    /// <summary>
    /// Stays DateTime.MinValue when no key is stored, which makes the gap negative, so the first
    /// Update with a zero total grants a help at once.
    /// </summary>
    public System.DateTime skipNextRechargeDate;
    public System.DateTime extendNextRechargeDate;

    public GameObject iconAddHelpSkip;
    public GameObject iconAddHelpExtend;

    public Button btnAddHelpSkip;
    public Button btnAddHelpExtend;

    public Transform panelLevel;
    public LevelButton levelButton;
    public TimeTrialButton timeTrialButton;
    public TimeTrialButton timeTrialSpecialButton;
    public GameObject checkImage;

    /// <summary>
    /// Holds whichever button was instantiated last by GenerateContent.
    /// </summary>
    public TimeTrialButton ttButton;

    public int progressValue;

    public bool timeTrialOpen;

    [Header("Panel Merdeka")]
    public GameObject panelMerdeka;
    public GameObject panelScroll;
    public GameObject btnConvertBendera;
    public GameObject btnConvertGaruda;
    public Text textBendera;
    public Text textGaruda;

    [Header("Panel Tukar Koin Merdeka")]
    public GameObject panelConvertCoin;
    public GameObject btnYes;
    public GameObject btnNo;
    public GameObject btnKurang;
    public Image iconMerdeka;
    public Image iconMerdekaKurang;
    public Text convertCoinText;
    public Text convertMerdekaText;
    /// <summary>
    /// Coins gained per conversion; kursMerdeka is how much bendera or garuda one conversion costs.
    /// </summary>
    public int kursCoin;
    public int kursMerdeka;
    public Currency cursToConvert;

    Image overlayImage;
    Transform transformConvertCoin;

    private void Start()
    {
        // Instance is set before GenerateContent so code running during button setup can already
        // reach this manager.
        Instance = this;
        GenerateContent();

        if (PlayerPrefs.HasKey(GlobalScript.Instance.helpSkipNextRechargeDataName))
            skipNextRechargeDate = System.DateTime.Parse(PlayerPrefs.GetString(GlobalScript.Instance.helpSkipNextRechargeDataName));

        if (PlayerPrefs.HasKey(GlobalScript.Instance.helpExtendNextRechargeDataName))
            extendNextRechargeDate = System.DateTime.Parse(PlayerPrefs.GetString(GlobalScript.Instance.helpExtendNextRechargeDataName));
        SetTexts();

        // Needs an Image on the conversion panel and at least one child, which is the box that
        // slides.
        overlayImage = panelConvertCoin.GetComponent<Image>();
        transformConvertCoin = panelConvertCoin.transform.GetChild(0);
    }

    public void SetTexts()
    {
        textSirup.text = GlobalScript.Instance.totalSirup.ToString();
        textHelpSkip.text = GlobalScript.Instance.totalHelpSkip.ToString();
        textHelpExtend.text = GlobalScript.Instance.totalHelpExtend.ToString();

        textBendera.text = GlobalScript.Instance.totalBendera.ToString();
        textGaruda.text = GlobalScript.Instance.totalGaruda.ToString();

        // Each off/on toggle makes Unity run OnDisable and OnEnable on the counter object.
        textHelpSkip.gameObject.SetActive(false);
        textHelpSkip.gameObject.SetActive(true);

        textHelpExtend.gameObject.SetActive(false);
        textHelpExtend.gameObject.SetActive(true);

        textBendera.gameObject.SetActive(false);
        textBendera.gameObject.SetActive(true);

        textGaruda.gameObject.SetActive(false);
        textGaruda.gameObject.SetActive(true);

        // The timer, the add icon and the add button show only when no help of that kind is left.
        textHelpSkipTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpSkip == 0);
        iconAddHelpSkip.SetActive(GlobalScript.Instance.totalHelpSkip == 0);
        btnAddHelpSkip.interactable = (GlobalScript.Instance.totalHelpSkip == 0);

        textHelpExtendTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpExtend == 0);
        iconAddHelpExtend.SetActive(GlobalScript.Instance.totalHelpExtend == 0);
        btnAddHelpExtend.interactable = (GlobalScript.Instance.totalHelpExtend == 0);

        if (GlobalScript.Instance.eventAvailable && GlobalScript.Instance.eventId == 11)
        {
            // The convert buttons show only for owned items: wardrobe 8 for bendera and hat 7 for
            // garuda.
            btnConvertBendera.SetActive(WardrobeManager.Instance.wardrobes[8].isOwned);
            btnConvertGaruda.SetActive(WardrobeManager.Instance.hats[7].isOwned);
            panelMerdeka.SetActive(true);
            // The top offset is 100 units deeper than in the else branch, which makes room for the
            // panel shown above the scroll area.
            panelScroll.GetComponent<RectTransform>().offsetMax = new Vector2(0, -340);
        }
        else
        {
            panelMerdeka.SetActive(false);
            panelScroll.GetComponent<RectTransform>().offsetMax = new Vector2(0, -240);
        }

        // Layouts are rebuilt immediately so each counter's container resizes to fit its new text
        // in this frame.
        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(textHelpSkip.transform.parent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(textHelpExtend.transform.parent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(textBendera.transform.parent.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(textGaruda.transform.parent.GetComponent<RectTransform>());

        textBendera.gameObject.SetActive(false);
        textBendera.gameObject.SetActive(true);
        textGaruda.gameObject.SetActive(false);
        textGaruda.gameObject.SetActive(true);

        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Each of these coroutines polls once per frame until the target panel's singleton exists,
    /// then opens it.
    /// </summary>
    IEnumerator CShowRate()
    {
        yield return new WaitUntil(() => RatePanel.Instance != null);
        RatePanel.Instance.ShowPanel();
    }

    IEnumerator CShowWardrobePanel(int wardrobeId)
    {
        yield return new WaitUntil(() => WardrobeManager.Instance != null);
        WardrobeManager.Instance.ShowPanelId(wardrobeId);
    }

    IEnumerator CShowRewardPanel(int rewardType)
    {
        print("coroutine reward panel");
        yield return new WaitUntil(() => RewardPanel.Instance != null);
        print("instance reward panel udah ada");
        RewardPanel.Instance.ShowPanel(rewardType);
    }

    /// <summary>
    /// Run from the Inspector context menu. File.WriteAllText throws if the crosswords folder does
    /// not exist under persistentDataPath.
    /// </summary>
    [ContextMenu("SaveJson")]
    void SaveJson()
    {
        string path = string.Empty;

        path = Application.persistentDataPath + "/crosswords/categoryAll.json";

        string json = JsonConvert.SerializeObject(GlobalScript.Instance.categories);

        File.WriteAllText(path, json);
    }

    /// <summary>
    /// Only the regular list is saved here; special events are saved by the buttons.
    /// </summary>
    void SavePlayerPrefs()
    {
        string json = JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);

        PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, json);
    }

    public void GenerateContent()
    {
        #region event time trial
        if (GlobalScript.Instance.eventAvailable)
        {
            // A special event is listed only when its category id matches the running event and
            // its package start time has been reached. It opens when that package's progress is
            // 100.
            foreach (TimeTrialEvent specialTt in GlobalScript.Instance.specialTimeTrialEvents)
            {
                if (specialTt.checkPointCategoryId == GlobalScript.Instance.timeTrialEventId)
                {
                    if (System.DateTime.Now >= GlobalScript.Instance.eventPackageStartTime[specialTt.checkPointPackageId].dateTime)
                    {
                        // Buttons are created inactive, and every field is filled before
                        // SetRewardObjects, which reads them and then activates the button.
                        ttButton = Instantiate<TimeTrialButton>(timeTrialSpecialButton, panelLevel, false);
                        ttButton.gameObject.SetActive(false);
                        ttButton.textTitle.text = "Tantangan Spesial " + (specialTt.checkPointPackageId + 1);
                        ttButton.ttEvent = specialTt;

                        print("time trial open " + timeTrialOpen);
                        ttButton.id = specialTt.id;
                        ttButton.isOpen = GlobalScript.Instance.eventPackages[specialTt.checkPointPackageId].progress == 100;
                        specialTt.isOpen = ttButton.isOpen;
                        ttButton.lockImage.SetActive(!ttButton.isOpen);
                        ttButton.playImage.SetActive(ttButton.isOpen);
                        ttButton.progressPanel.SetActive(ttButton.isOpen);
                        ttButton.SetRewardObjects();

                        Canvas.ForceUpdateCanvases();
                    }
                }
            }
        }
        #endregion

        // A regular event opens only when every package with an id up to its checkpoint, across
        // all categories, has progress 100.
        foreach (TimeTrialEvent tt in GlobalScript.Instance.timeTrialEvents)
        {
            ttButton = Instantiate<TimeTrialButton>(timeTrialButton, panelLevel, false);
            ttButton.gameObject.SetActive(false);
            ttButton.textTitle.text = "Tantangan " + (tt.id + 1);
            ttButton.ttEvent = tt;

            print("time trial open " + timeTrialOpen);
            ttButton.id = tt.id;
            ttButton.isOpen = true;
            bool outTheLoop = false;
            int categoryIndex = 0;

            // The walk stops at the first package whose id exceeds the checkpoint, so package ids
            // must rise across categories. With checkpoint 5, packages 0 to 5 are checked and
            // package 6 ends both loops.
            foreach (Category c in GlobalScript.Instance.categories)
            {
                foreach (Package p in c.package)
                {
                    if (p.package_id <= tt.checkPointPackageId)
                    {
                        if(p.progress < 100)
                        {
                            ttButton.isOpen = false;
                        }

                        // Corrects the stored category index to the one that actually contains the
                        // checkpoint package.
                        if (p.package_id == tt.checkPointPackageId && tt.checkPointCategoryId != categoryIndex)
                        {
                            tt.checkPointCategoryId = categoryIndex;
                        }
                    }
                    else
                    {
                        outTheLoop = true;
                        break;
                    }
                }

                // Incremented before the exit check, so categoryIndex always matches the category
                // being scanned when a package is tested.
                categoryIndex++;

                if (outTheLoop)
                {
                    break;
                }
            }

            tt.isOpen = ttButton.isOpen;
            ttButton.lockImage.SetActive(!ttButton.isOpen);
            ttButton.playImage.SetActive(ttButton.isOpen);
            ttButton.progressPanel.SetActive(ttButton.isOpen);
            ttButton.SetRewardObjects();

            Canvas.ForceUpdateCanvases();
        }

        // Persists the corrected checkpoint category ids and the open flags computed above.
        SavePlayerPrefs();
    }

    private void CheckLevelDone(LevelButton lb, Crossword crossword)
    {
        int solvedQ = crossword.solvedQuestion(false);
        int totalQ = crossword.totalQuestion(false);
        // Progress text shows only for published crosswords that are partly solved; the check
        // image shows when all questions are solved.
        lb.textProgress.gameObject.SetActive(crossword.published == "Y" && solvedQ > 0 && solvedQ < totalQ);
        lb.checkImage.SetActive(solvedQ == totalQ);
        // From() makes the check pop from scale 0 back to its current scale.
        lb.checkImage.transform.DOScale(0, 0.2f).From().SetEase(Ease.OutBack);

        print("level done");
    }

    public void ConvertCoin()
    {
        // No balance is checked here; the Yes button is shown only when the balance covers
        // kursMerdeka. Coins are added before the switch for any currency.
        GlobalScript.Instance.AddCoin(kursCoin);
        switch (cursToConvert)
        {
            case Currency.bendera:
                GlobalScript.Instance.totalBendera -= kursMerdeka;
                PlayerPrefs.SetInt(GlobalScript.Instance.flagDataName, GlobalScript.Instance.totalBendera);
                textBendera.text = GlobalScript.Instance.totalBendera.ToString();
                break;
            case Currency.garuda:
                GlobalScript.Instance.totalGaruda -= kursMerdeka;
                PlayerPrefs.SetInt(GlobalScript.Instance.garudaDataName, GlobalScript.Instance.totalGaruda);
                textGaruda.text = GlobalScript.Instance.totalGaruda.ToString();
                break;
        }
        AnalyticsManager.Instance.LogConvertCurrency(cursToConvert);
        SoundEffectsHelper.Instance.MakePurchaseSound();
        ClosePanelConvertCoin();
    }

    public void ShowPanelConvertCoin(int curId)
    {
        // The int comes from the button and is cast straight to Currency.
        cursToConvert = (Currency)curId;
        convertCoinText.text = kursCoin.ToString();
        convertMerdekaText.text = kursMerdeka.ToString();
        iconMerdekaKurang.sprite = iconMerdeka.sprite = GlobalScript.Instance.currencySprites[(int)cursToConvert];
        // When the balance is short, only the shortfall button shows; otherwise Yes and No show.
        if (cursToConvert == Currency.bendera)
        {
            btnKurang.SetActive(GlobalScript.Instance.totalBendera < kursMerdeka);
            btnYes.SetActive(GlobalScript.Instance.totalBendera >= kursMerdeka);
            btnNo.SetActive(GlobalScript.Instance.totalBendera >= kursMerdeka);

        }
        else if (cursToConvert == Currency.garuda)
        {
            btnKurang.SetActive(GlobalScript.Instance.totalGaruda < kursMerdeka);
            btnYes.SetActive(GlobalScript.Instance.totalGaruda >= kursMerdeka);
            btnNo.SetActive(GlobalScript.Instance.totalGaruda >= kursMerdeka);
        }

        GlobalScript.Instance.panelActive = true;
        panelConvertCoin.SetActive(true);
        // Finishing running tweens first makes the From tweens start from the resting alpha and
        // position.
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0, 0.2f).From();
        transformConvertCoin.DOComplete(true);
        // Slides the box up from y -1280 to its resting place, snapping to whole pixels.
        transformConvertCoin.DOLocalMoveY(-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);
    }

    public void ClosePanelConvertCoin()
    {
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0, 0.2f);
        transformConvertCoin.DOComplete(true);
        // Captures the resting position and alpha, once a tween still running has finished, so
        // they can be restored after the hide tween moves them.
        Vector3 pos = transformConvertCoin.localPosition;
        float currentAlpha = overlayImage.color.a;
        // When the slide ends, the panel is hidden and the saved position and alpha are restored,
        // so the next open starts clean. The overlay color is reset to black.
        transformConvertCoin.DOLocalMoveY(-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(
            delegate
            {
                panelConvertCoin.SetActive(false);
                transformConvertCoin.localPosition = pos;
                overlayImage.color = new Color(0, 0, 0, currentAlpha);
                GlobalScript.Instance.panelActive = false;
            }
            );

        GlobalScript.Instance.showRate = false;
    }

    private void Update()
    {
        // Escape closes the conversion panel only while it is visible.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (panelConvertCoin.activeInHierarchy)
            {
                ClosePanelConvertCoin();
            }
        }

        if (GlobalScript.Instance.totalHelpSkip == 0)
        {
            System.TimeSpan gapDate = skipNextRechargeDate - System.DateTime.Now;
            skipTimer = (float)gapDate.TotalSeconds;

            // Both positive branches write the same formatted time.
            if (skipTimer >= 60)
            {
                textHelpSkipTimer.text = skipTimer.FormatTimeHMS();
            }
            else if (skipTimer > 0)
            {
                textHelpSkipTimer.text = skipTimer.FormatTimeHMS();
            }
            else
            {
                // Once time is up, one help is granted, saved and shown. The total is now 1, so
                // this block stops on the next frame. The recharge date itself is not changed
                // here.
                skipTimer = 0;
                textHelpSkipTimer.text = skipTimer.FormatTimeHMS();
                GlobalScript.Instance.totalHelpSkip++;
                PlayerPrefs.SetInt(GlobalScript.Instance.helpSkipDataName, GlobalScript.Instance.totalHelpSkip);
                textHelpSkip.text = GlobalScript.Instance.totalHelpSkip.ToString();

                textHelpSkipTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpSkip == 0);
                iconAddHelpSkip.SetActive(GlobalScript.Instance.totalHelpSkip == 0);
                btnAddHelpSkip.interactable = (GlobalScript.Instance.totalHelpSkip == 0);
            }
        }

        if (GlobalScript.Instance.totalHelpExtend == 0)
        {
            // Mirrors the skip countdown for the extend help, using its own date, timer and
            // PlayerPrefs key.
            System.TimeSpan gapDate = extendNextRechargeDate - System.DateTime.Now;
            extendTimer = (float)gapDate.TotalSeconds;

            if (extendTimer >= 60)
            {
                textHelpExtendTimer.text = extendTimer.FormatTimeHMS();
            }
            else if (extendTimer > 0)
            {
                textHelpExtendTimer.text = extendTimer.FormatTimeHMS();
            }
            else
            {
                extendTimer = 0;
                textHelpExtendTimer.text = extendTimer.FormatTimeHMS();
                GlobalScript.Instance.totalHelpExtend++;
                PlayerPrefs.SetInt(GlobalScript.Instance.helpExtendDataName, GlobalScript.Instance.totalHelpExtend);
                textHelpExtend.text = GlobalScript.Instance.totalHelpExtend.ToString();

                textHelpExtendTimer.gameObject.SetActive(GlobalScript.Instance.totalHelpExtend == 0);
                iconAddHelpExtend.SetActive(GlobalScript.Instance.totalHelpExtend == 0);
                btnAddHelpExtend.interactable = (GlobalScript.Instance.totalHelpExtend == 0);
            }
        }
    }
}

/// <summary>
/// Serialized with Newtonsoft.Json as part of GlobalScript's event lists and stored in PlayerPrefs.
/// </summary>
[System.Serializable]
public class TimeTrialEvent
{
    /// <summary>
    /// Used as the index when a button writes the event back into its list.
    /// </summary>
    public int id;
    public bool isOpen;
    public bool isOpenNotif;
    public bool isSpecial;

    /// <summary>
    /// GenerateContent overwrites this for regular events with the index of the category that holds
    /// the checkpoint package.
    /// </summary>
    public int checkPointCategoryId;
    public int checkPointPackageId;

    public int totalPlay;
    public int totalPlayDay;

    public int maxScores;
    public int lastScores;

    /// <summary>
    /// Copied into the refresh panel by TimeTrialButton.Refresh.
    /// </summary>
    public int refreshCost = 10;

    public bool isRefreshAds;

    /// <summary>
    /// The buttons read at least three entries.
    /// </summary>
    public TTReward[] rewards;

    public System.DateTime lastRewardClaimDate;
    public System.DateTime lastRefreshCoinDate;
    public System.DateTime lastRefreshAdsDate;
    public string lastRewardClaimDateText;
}

/// <summary>
/// One reward slot: which currency is given, the base amount before doubling and hat bonuses, and
/// whether it has been claimed.
/// </summary>
[System.Serializable]
public class TTReward
{
    public Currency currency;
    public int total;
    public bool isClaimed;

    public TTReward(Currency cur, int val)
    {
        currency = cur;
        total = val;
    }
}
