/*
 * Keeps the player's coin and gift balances, crossword catalogue, time-trial progress and item
 * counts in one object that survives scene loads, and mirrors them into PlayerPrefs as they
 * change. Start claims the static Instance, restores the recharge timer, and then runs Initiate.
 * Initiate lets CheckPlayerPref fill balances, item counts and time-trial state, with daily
 * resets. It then loads the catalogue from saved JSON or a Resources text asset, merging saved
 * progress into newer data when appVersion rises. Balance changes persist at once and tween
 * display copies, while Update, OnApplicationFocus and OnApplicationQuit drive the timers, save
 * state and reschedule local notifications by fixed id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DG.Tweening;
using UnityEngine.Advertisements;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GlobalScript : MonoBehaviour
{
    /// <summary>
    /// Static access point set in Start. CheckPlayerPref reads it, so it must be assigned before
    /// Initiate runs.
    /// </summary>
    public static GlobalScript Instance;

    /// <summary>
    /// Compared in Initiate with the "appVersion" value saved by the previous launch. A higher
    /// value here triggers the catalogue merge path.
    /// </summary>
    public int appVersion;
    public int initialAppVersion;

    public int categoryId;
    public int packageId;
    public int crosswordId;

    /// <summary>
    /// coinCurrent is the stored balance. coinAnimate only trails it through a 0.4 second DOTween
    /// so the display can count up or down.
    /// </summary>
    public int coinCurrent;
    public int coinAnimate;
    public int giftCurrent;
    public int giftAnimate;

    public bool panelActive;

    public List<Category> categories;
    public List<Category> categoriesUpdate;

    public bool isAdmobInitialized;
    public bool isAdmobRequested;
    public bool isFacebookAdsLoaded;

    /// <summary>
    /// Resources path of the base catalogue. Initiate passes fileUpdatePath on both its load paths.
    /// </summary>
    public string filePath = "crosswords/categoryAll";
    public string fileUpdatePath = "crosswords/categoryAllNew";
    /// <summary>
    /// PlayerPrefs key that holds the whole serialized category list. Start also uses its presence
    /// to tell an existing install from a new one.
    /// </summary>
    public string dataName = "cwData";
    /// <summary>
    /// PlayerPrefs keys under which the coin and gift balances are stored.
    /// </summary>
    public string coinName = "lp";
    public string giftName = "gp";

    //ads variables
    private BannerView bannerView;

    /// <summary>
    /// Not read or written anywhere in this file.
    /// </summary>
    public float latestScrollPos;

    [Header("Tutorial")]
    public Crossword tutorialCrossword;

    /// <summary>
    /// Separate balance used while the active scene is named "Tutorial", so tutorial spending
    /// leaves the real balance alone unless firstPlay is still 0.
    /// </summary>
    public int coinCurrentTutor;

    public int coinInitTutor;
    /// <summary>
    /// Defaults that CheckPlayerPref writes to PlayerPrefs on first run only. After that the stored
    /// value wins, so changing these in the inspector does not affect existing installs.
    /// </summary>
    public int coinInit = 20;
    public int coinReveal = 1;
    public int coinSolve = 50;
    public int coinCorrect = 1;
    public int coinComplete = 20;
    public int coinSocmed = 5;
    public int coinRewardedVideo = 50;
    public int coinBetaReward = 30;

    public int giftComplete = 1;
    public int giftPackage = 5;
    public int initialPackage = 3;
    public int categoryIdTutor = 0;

    public int coinRevealTutor = 1;
    public int coinSolveTutor = 50;
    public int coinCorrectTutor = 1;
    public int coinCompleteTutor = 20;

    public int packageIdTutor = 1;
    public int crosswordIdTutor = 1;

    [Header("Progress")]
    public int totalCorrectQuestion;

    public int totalRewardedVideo;
    public int freeInterstitial;

    public float lifeTime;
    /// <summary>
    /// Recharge period in seconds: 21600 s is 6 hours. A first launch with no saved play date
    /// starts the timer at this value.
    /// </summary>
    public float rechargeInterval = 21600;
    public float rechargeTimer;
    public TimeSpan timeSpan;
    public DateTime dateTime;

    public float firstBuyPromoTimer;
    public float bonusCoinTimer;
    public float bonusCoinCheckPoint;

    /// <summary>
    /// Length of the first-buy promo in seconds: 259200 s is 3 days.
    /// </summary>
    public float firstBuyPromoDuration = 259200;

    public bool adFree;

    public bool isBeta;
    public bool isPromo;
    public bool showBonusPulsa = true;
    public bool showRate;

    [Header("Event")]
    public int[] eventPackageId;

    public List<Package> eventPackages;
    public Package selectedPackage;
    public int eventId;
    public int eventGiftId;
    public bool eventAvailable;
    public bool eventCleared;
    public bool eventGiftClaimed;
    public float eventTimer;
    public float eventProgress;
    public int eventCrosswordCompleted;
    public int eventTotalCrossword;

    public int timeTrialEventId;
    public int totalBedug;
    public int totalKetupat;
    public int unlockBedug;
    public int unlockKetupat;
    public int wardrobeBedugId;
    public int wardrobeKetupatId;

    public int timeTrialTotalPlaySession;
    public int[] timeTrialTotalPlay;
    public int[] timeTrialTotalPlayDay;
    public int[] timeTrialMaxScores;
    public int[] timeTrialLastScores;
    /// <summary>
    /// Indexed [level, reward], three by three, and loaded from keys such as "ttGiftClaim1-2" for
    /// level 1, reward 2.
    /// </summary>
    public bool[,] timeTrialGiftClaimed;
    public bool timeTrialDailyGiftClaimed;
    public DateTime[] timeTrialLastGiftClaimedDate;
    public DateTime timeTrialLastDailyClaimedDate;

    public UDateTime eventEndTime;
    public UDateTime lebaranDate;
    public UDateTime[] merdekaDate;
    public UDateTime[] qurbanDate;
    public UDateTime timeTrial2StartTime;
    public UDateTime timeTrial3StartTime;
    public UDateTime[] eventPackageStartTime;
    public UDateTime[] timeTrial2NotifTimes;
    public UDateTime[] timeTrial3NotifTimes;

    /// <summary>
    /// Inspector-defined event definitions. CheckPlayerPref overlays saved progress onto them by
    /// array index.
    /// </summary>
    public TimeTrialEvent[] specialTimeTrialEvents;
    public TimeTrialEvent[] timeTrialEvents;
    public TimeTrialEvent selectedTimeTrialEvent;
    public int selectedTimeTrialId;
    public int[] eventGiftOpen;

    [Header("TimeTrial")]
    public string sirupDataName = "ttSirup";
    public string donatDataName = "ttDonat";

    public string helpSkipDataName = "ttHelpSkip";
    public string helpExtendDataName = "ttHelpExtend";
    public string helpSkipNextRechargeDataName = "ttHelpSkipLastRecharge";
    public string helpExtendNextRechargeDataName = "ttHelpExtendLastRecharge";

    public string timeTrialRegulerDataName = "ttListReguler";
    public string timeTrialSpecialDataName = "ttListSpecial";

    public string bedugDataName = "ttBdg";
    public string ketupatDataName = "ttKtpt";

    public string ttTotalPlayDataName = "ttTotalPlay";
    public string ttTotalPlayDayDataName = "ttTotalPlayDay";
    public string ttMaxScoreDataName = "ttMaxScore";
    public string ttLastScoreDataName = "ttLastScore";
    public string ttGiftClaimDataName = "ttGiftClaim";
    public string ttLastClaimDataName = "ttLastClaim";
    public string ttDailyGiftClaimDataName = "ttDailyGiftClaim";
    public string ttLastDailyClaimDataName = "ttLastDailyClaim";

    //currencies
    [Header("Currencies dkk")]

    public string flagDataName = "dwiwarna";

    public string garudaDataName = "grd";
    public string micDataName = "halohalo";
    public string tanganDataName = "kepal";

    public int totalSirup;
    public int totalDonat;

    public int totalBendera;
    public int totalGaruda;
    public int totalMic;
    public int totalTangan;

    public int totalHelpSkip;
    public int totalHelpExtend;

    public Sprite[] currencySprites;

    void Awake ()
    {
    }

    // Use this for initialization
    void Start ()
    {
        // Unity calls Start before the first frame. Everything below depends on the order shown:
        // the singleton check, then the saved flags, then the timer, then the data load.
        print("Global Script - Start");

        //CONFIGURE SCREEN
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The Unity Ads ID is passed to Advertisement.Initialize exactly as written here.
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");

        // The first instance becomes the singleton. A later duplicate destroys its GameObject, but
        // the destroy only takes effect at the end of the frame, so the rest of Start still runs
        // on the duplicate.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        lifeTime = PlayerPrefs.GetFloat("lifeTime");

        adFree = PlayerPrefs.GetInt("noad") == 1;

        // An existing save (catalogue key present) sets isBeta when the "beta" flag reads 0, which
        // includes installs that never stored the flag. A new install stores beta = 1 and is never
        // beta.
        if (PlayerPrefs.HasKey(dataName))
        {
            isBeta = PlayerPrefs.GetInt("beta") == 0;
        }
        else
        {
            PlayerPrefs.SetInt("beta", 1);
            isBeta = false;
        }

        // Restores the remaining recharge time from the values saved on quit or focus loss, and
        // reschedules notification 1.
        CheckRechargeTimer();

        isPromo = false;
        bonusCoinTimer = 0;
        // Bonus coin check point in seconds. bonusCoinTimer restarts from 0 on every launch.
        bonusCoinCheckPoint = 180;

        // Notification 3 is the reminder scheduled 24 hours ahead when the app loses focus or
        // quits. Opening the app removes it.
        LocalNotification.CancelNotification(3);

        // Keeps this object, and the state it holds, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);

        Initiate();
        InitializeAds();
    }

    /// <summary>
    /// Works out how much recharge time is left after time spent away. For example, 21600 s saved
    /// at exit and 7200 s away leaves 14400 s, and notification 1 is set for 14400 s from now. If
    /// more time than that has passed, the timer clamps to 0 and no notification is set.
    /// </summary>
    void CheckRechargeTimer ()
    {
        if (PlayerPrefs.HasKey("lastPlayDate"))
        {
            // lastPlayDate is written in sortable "s" format by OnApplicationQuit and
            // OnApplicationFocus.
            DateTime lastPlayTime = DateTime.Parse(PlayerPrefs.GetString("lastPlayDate"));
            TimeSpan timeSpan = DateTime.Now - lastPlayTime;
            float result = (float)timeSpan.TotalSeconds;
            float lastRechargeTimer = PlayerPrefs.GetFloat("lastRechargeTimer");
            float remaining = lastRechargeTimer - result;

            if (remaining < 0)
            {
                rechargeTimer = 0;
            }
            else
            {
                rechargeTimer = remaining;
            }
        }
        else
        {
            rechargeTimer = rechargeInterval;
        }

        if (rechargeTimer > 0)
        {
            ScheduleNotifAndroid(1, rechargeTimer, "Hadiah sudah siap!", "Ambil hadiah dari Pak Teka sekarang juga!");
        }
    }

    /// <summary>
    /// Counts the first-buy promo down across sessions using the same lastPlayDate gap as the
    /// recharge timer. The promo starts only on the first check for a non-beta player. Once the
    /// stored value reaches 0 it stays 0, because that value is never raised again here. For
    /// example, 10000 s saved and 3000 s away leaves 7000 s. The promo is still active and
    /// notification 2 fires in 3400 s, an hour before the end.
    /// </summary>
    void CheckPromoTimer ()
    {
        //Check Promo
        if (PlayerPrefs.HasKey("firstBuyPromoTimer"))
        {
            // Only the local copy is reduced here. The stored value keeps the amount loaded, so
            // the elapsed time is worked out again from lastPlayDate each time this runs.
            firstBuyPromoTimer = PlayerPrefs.GetFloat("firstBuyPromoTimer");

            if (firstBuyPromoTimer > 0 && PlayerPrefs.HasKey("lastPlayDate"))
            {
                DateTime lastPlayTime = DateTime.Parse(PlayerPrefs.GetString("lastPlayDate"));
                TimeSpan timeSpan = DateTime.Now - lastPlayTime;
                float result = (float)timeSpan.TotalSeconds;

                firstBuyPromoTimer = firstBuyPromoTimer - result;
                if (firstBuyPromoTimer < 0)
                {
                    firstBuyPromoTimer = 0f;
                }
                else
                {

                }
            }
        }
        else
        {
            if (isBeta == false)
            {
                firstBuyPromoTimer = firstBuyPromoDuration;
                PlayerPrefs.SetFloat("firstBuyPromoTimer", firstBuyPromoDuration);
            }
        }

        isPromo = (firstBuyPromoTimer > 0);

        if (isPromo)
        {
            // The warning is set for one hour before the promo ends, so promos with 3600 s or less
            // left get no warning.
            if (firstBuyPromoTimer > 3600)
            {
                ScheduleNotifAndroid(2, firstBuyPromoTimer - 3600, "WIB Promo", "Promo sebentar lagi berakhir");
            }
        }
    }

    void RegisterIosNotification ()
    {

    }

    /// <summary>
    /// Schedule notification in android
    /// </summary>
    /// <param name="id">notification id</param>
    /// <param name="delaySeconds">time from now</param>
    /// <param name="title">title text</param>
    /// <param name="body">body text</param>
    public void ScheduleNotifAndroid (int id, float delaySeconds, string title, string body)
    {
        // Cancelling the id before sending means a second schedule under the same id replaces the
        // earlier one instead of adding another.
        TimeSpan timeSpan = TimeSpan.FromSeconds(delaySeconds);

        LocalNotification.CancelNotification(id);

        LocalNotification.SendNotification(id, timeSpan, title, body, new Color32(70, 112, 150, 255),
            true, true, true, "app_icon", null, "WIB notif");
    }

    /// <summary>
    /// Schedule notification in iOS
    /// </summary>
    /// <param name="seconds">time from now</param>
    /// <param name="title">title text</param>
    /// <param name="body">body text</param>
    public void ScheduleNotifIos (float seconds, string title, string body)
    {
    }

    public void InitializeAds ()
    {
        print("start ad");

        // The AdMob app ID is passed to MobileAds.Initialize exactly as written here.
        string appId = "ca-app-pub-0000000000000000~0000000000";

        // The flag lives on the singleton, so only the first call initializes the SDK, even if
        // this runs again.
        if (Instance.isAdmobInitialized == false)
        {
            MobileAds.Initialize(appId);
            Instance.isAdmobInitialized = true;
            print("initialize ads");            
        }
    }

    /// <summary>
    /// Loads the crossword catalogue for this launch and records version numbers. CheckPlayerPref
    /// runs first so balances and time-trial state are ready. The version saved last launch picks
    /// the path. A fresh install has no saved version, reads 0, and so loads from Resources. For
    /// example, appVersion 15 with 14 saved merges saved progress into the new data, and 15 with 15
    /// saved just reloads the saved JSON.
    /// </summary>
    public void Initiate ()
    {
        categories = new List<Category>();

        string loadData = PlayerPrefs.GetString(dataName);

        CheckPlayerPref();

        int lastAppVersion = PlayerPrefs.GetInt("appVersion");

        // initVersion is written once. An install upgrading from a build that saved appVersion but
        // not initVersion is credited with that earlier version, and a fresh install with the
        // current one.
        if (!PlayerPrefs.HasKey("initVersion"))
        {
            if (PlayerPrefs.HasKey("appVersion"))
            {
                PlayerPrefs.SetInt("initVersion", lastAppVersion);
            }
            else
            {
                PlayerPrefs.SetInt("initVersion", appVersion);
            }
        }

        initialAppVersion = PlayerPrefs.GetInt("initVersion");

        print("last app version " + lastAppVersion);

        if (lastAppVersion < appVersion)
        {
            if (loadData != null && loadData != string.Empty)
            {
                // The saved list has to be loaded first, because GetDataUpdateFromResources
                // snapshots its crosswords and copies progress from them.
                categories = JsonConvert.DeserializeObject<List<Category>>(loadData);

                GetDataUpdateFromResources(fileUpdatePath);
            }
            else
            {
                GetDataFromResources(fileUpdatePath);
            }
        }
        else
        {
            if (loadData != null && loadData != string.Empty)
            {
                // Same version: the saved catalogue is used as is. Sentence-casing is applied to
                // the in-memory question text only and is not written back here.
                categories = JsonConvert.DeserializeObject<List<Category>>(loadData);

                foreach (Category c in categories)
                {
                    foreach (Package p in c.package)
                    {
                        foreach (Crossword cw in p.crossword)
                        {
                            foreach (Question q in cw.question)
                            {
                                q.question_text = Extensions.ToSentenceCase(q.question_text); // kapitalize pertama
                            }
                        }
                    }
                }
            }
            else
            {
                GetDataFromResources(fileUpdatePath);
            }
        }
        
        GetDataTutorial();

        HorizontalScrollSnap horizontalScrollSnap = new HorizontalScrollSnap();
        
        // Written after loading, so the next launch sees this version and skips the merge.
        PlayerPrefs.SetInt("appVersion", appVersion);
    }

    #region PLAYER PREFERENCES

    /// <summary>
    /// Brings every stored counter into fields, writing a default first wherever a key is missing,
    /// and applies the daily resets for time-trial claims and refreshes. Later parts read
    /// GlobalScript.Instance, so the singleton must be set before this runs.
    /// </summary>
    public void CheckPlayerPref ()
    {
        #region COIN & PACKAGE PREF

        if (!PlayerPrefs.HasKey("coinInit"))
        {
            PlayerPrefs.SetInt("coinInit", coinInit);
        }
        else
        {
            coinInit = PlayerPrefs.GetInt("coinInit");
        }

        if (!PlayerPrefs.HasKey("coinReveal"))
        {
            PlayerPrefs.SetInt("coinReveal", coinReveal);
        }
        else
        {
            coinReveal = PlayerPrefs.GetInt("coinReveal");
        }

        if (!PlayerPrefs.HasKey("coinSolve"))
        {
            PlayerPrefs.SetInt("coinSolve", coinSolve);
        }
        else
        {
            coinSolve = PlayerPrefs.GetInt("coinSolve");
        }

        if (!PlayerPrefs.HasKey("coinCorrect"))
        {
            PlayerPrefs.SetInt("coinCorrect", coinCorrect);
        }
        else
        {
            coinCorrect = PlayerPrefs.GetInt("coinCorrect");
        }

        if (!PlayerPrefs.HasKey("coinComplete"))
        {
            PlayerPrefs.SetInt("coinComplete", coinComplete);
        }
        else
        {
            coinComplete = PlayerPrefs.GetInt("coinComplete");
        }

        if (!PlayerPrefs.HasKey("giftComplete"))
        {
            PlayerPrefs.SetInt("giftComplete", giftComplete);
        }
        else
        {
            giftComplete = PlayerPrefs.GetInt("giftComplete");
        }

        if (!PlayerPrefs.HasKey("giftPackage"))
        {
            PlayerPrefs.SetInt("giftPackage", giftPackage);
        }
        else
        {
            giftPackage = PlayerPrefs.GetInt("giftPackage");
        }

        // The balance is reset to coinInit while firstPlay is still 0 (its value when unset), so
        // every launch before that flag changes starts from coinInit.
        if (!PlayerPrefs.HasKey(coinName)
            || PlayerPrefs.GetInt("firstPlay") == 0)
        {
            PlayerPrefs.SetInt(coinName, coinInit);
        }
        SetCoin(PlayerPrefs.GetInt(coinName));

        if (!PlayerPrefs.HasKey(giftName))
        {
            PlayerPrefs.SetInt(giftName, 0);
        }
        SetGift(PlayerPrefs.GetInt(giftName));

        // When the key is missing, 0 is stored but the field keeps its current value.
        if (!PlayerPrefs.HasKey("freeInterstitial"))
        {
            PlayerPrefs.SetInt("freeInterstitial", 0);
        }
        else
        {
            freeInterstitial = PlayerPrefs.GetInt("freeInterstitial");
        }
        #endregion

        #region EVENT
        //EVENT
        eventGiftClaimed = PlayerPrefs.GetInt("eventGiftClaimed" + GlobalScript.Instance.eventGiftId) == 1;
        eventCleared = PlayerPrefs.GetInt("eventCleared" + GlobalScript.Instance.eventId) == 1;

        if (!PlayerPrefs.HasKey(bedugDataName))
        {
            PlayerPrefs.SetInt(bedugDataName, 0);
        }
        totalBedug = PlayerPrefs.GetInt(bedugDataName);

        if (!PlayerPrefs.HasKey(ketupatDataName))
        {
            PlayerPrefs.SetInt(ketupatDataName, 0);
        }
        totalKetupat = PlayerPrefs.GetInt(ketupatDataName);

        //time trial per level

        timeTrialTotalPlay = new int[3];
        timeTrialTotalPlayDay = new int[3];
        timeTrialMaxScores = new int[3];
        timeTrialLastScores = new int[3];
        timeTrialGiftClaimed = new bool[3, 3];
        timeTrialLastGiftClaimedDate = new DateTime[3];

        for (int l = 0; l < 3; l++)
        {
            if (!PlayerPrefs.HasKey(ttTotalPlayDataName + l))
            {
                PlayerPrefs.SetInt(ttTotalPlayDataName + l, 0);
            }
            timeTrialTotalPlay[l] = PlayerPrefs.GetInt(ttTotalPlayDataName + l);

            if (!PlayerPrefs.HasKey(ttTotalPlayDayDataName + l))
            {
                PlayerPrefs.SetInt(ttTotalPlayDayDataName + l, 0);
            }
            timeTrialTotalPlayDay[l] = PlayerPrefs.GetInt(ttTotalPlayDayDataName + l);

            if (!PlayerPrefs.HasKey(ttMaxScoreDataName + l))
            {
                PlayerPrefs.SetInt(ttMaxScoreDataName + l, 0);
            }
            timeTrialMaxScores[l] = PlayerPrefs.GetInt(ttMaxScoreDataName + l);

            if (!PlayerPrefs.HasKey(ttLastScoreDataName + l))
            {
                PlayerPrefs.SetInt(ttLastScoreDataName + l, 0);
            }
            timeTrialLastScores[l] = PlayerPrefs.GetInt(ttLastScoreDataName + l);

            // If no claim date is stored, the entry stays at DateTime.MinValue, so the reward
            // flags below are cleared on every launch until a claim date is saved.
            if (PlayerPrefs.HasKey(ttLastClaimDataName + l))
            {
                timeTrialLastGiftClaimedDate[l] = DateTime.Parse(PlayerPrefs.GetString(ttLastClaimDataName + l));
                print("last claim " + l + ":" + PlayerPrefs.GetString(ttLastClaimDataName + l));
            }
            for (int r = 0; r < 3; r++)
            {
                // A reward flag resets to unclaimed when today is later than the level's last
                // claim date, or when the flag was never stored.
                if (System.DateTime.Now.Date > timeTrialLastGiftClaimedDate[l].Date || PlayerPrefs.HasKey(ttGiftClaimDataName + l + "-" + r) == false)
                {
                    PlayerPrefs.SetInt(ttGiftClaimDataName + l + "-" + r, 0);
                }
                print(ttGiftClaimDataName + l + "-" + r + ":" + PlayerPrefs.GetInt(ttGiftClaimDataName + l + "-" + r));
                timeTrialGiftClaimed[l, r] = PlayerPrefs.GetInt(ttGiftClaimDataName + l + "-" + r) == 1;
            }
        }
        // With no stored daily-claim date, timeTrialDailyGiftClaimed keeps whatever value it
        // already had.
        if (PlayerPrefs.HasKey(ttLastDailyClaimDataName))
        {
            timeTrialLastDailyClaimedDate = DateTime.Parse(PlayerPrefs.GetString(ttLastDailyClaimDataName));

            if (System.DateTime.Now.Date > timeTrialLastDailyClaimedDate.Date)
            {
                timeTrialDailyGiftClaimed = false;
            }
            else
            {
                timeTrialDailyGiftClaimed = true;
            }
        }

        if (PlayerPrefs.HasKey("lastRefreshTimeTrialAds"))
        {
            // Clears the refresh-ads counter once the calendar day has moved past the last refresh
            // date.
            if (System.DateTime.Now.Date > DateTime.Parse(PlayerPrefs.GetString("lastRefreshTimeTrialAds")).Date)
            {
                PlayerPrefs.SetInt("refreshTimeTrialAds", 0);
            }
        }

        #region BARANG DAPUR

        //Special items
        if (!PlayerPrefs.HasKey(flagDataName))
        {
            PlayerPrefs.SetInt(flagDataName, 0);
        }
        totalBendera = PlayerPrefs.GetInt(flagDataName);

        if (!PlayerPrefs.HasKey(garudaDataName))
        {
            PlayerPrefs.SetInt(garudaDataName, 0);
        }
        totalGaruda = PlayerPrefs.GetInt(garudaDataName);

        if (!PlayerPrefs.HasKey(micDataName))
        {
            PlayerPrefs.SetInt(micDataName, 0);
        }
        totalMic = PlayerPrefs.GetInt(micDataName);

        if (!PlayerPrefs.HasKey(tanganDataName))
        {
            PlayerPrefs.SetInt(tanganDataName, 0);
        }
        totalTangan = PlayerPrefs.GetInt(tanganDataName);

        if (!PlayerPrefs.HasKey(sirupDataName))
        {
            PlayerPrefs.SetInt(sirupDataName, 0);
        }
        totalSirup = PlayerPrefs.GetInt(sirupDataName);

        if (!PlayerPrefs.HasKey(donatDataName))
        {
            PlayerPrefs.SetInt(donatDataName, 0);
        }
        totalDonat = PlayerPrefs.GetInt(donatDataName);


        //HELP ITEMS
        if (!PlayerPrefs.HasKey(helpSkipDataName))
        {
            // Each help item starts at one on first run.
            PlayerPrefs.SetInt(helpSkipDataName, 1);
        }
        totalHelpSkip = PlayerPrefs.GetInt(helpSkipDataName);

        // The stored value is a time at which the item can be recharged. An empty stock is
        // refilled to exactly one once now is at or past that time. For example, a stored time two
        // hours ago with totalHelpSkip 0 restores it to 1, while a stored time in the future
        // leaves it at 0.
        if (PlayerPrefs.HasKey(helpSkipNextRechargeDataName))
        {
            DateTime lastRechargeTime = DateTime.Parse(PlayerPrefs.GetString(helpSkipNextRechargeDataName));
            TimeSpan timeSpan = DateTime.Now - lastRechargeTime;

            if (totalHelpSkip == 0 && timeSpan.TotalSeconds >= 0)
            {
                PlayerPrefs.SetInt(helpSkipDataName, 1);
                totalHelpSkip = PlayerPrefs.GetInt(helpSkipDataName);
            }
        }

        if (!PlayerPrefs.HasKey(helpExtendDataName))
        {
            PlayerPrefs.SetInt(helpExtendDataName, 1);
        }
        totalHelpExtend = PlayerPrefs.GetInt(helpExtendDataName);

        if (PlayerPrefs.HasKey(helpExtendNextRechargeDataName))
        {
            DateTime lastRechargeTime = DateTime.Parse(PlayerPrefs.GetString(helpExtendNextRechargeDataName));
            TimeSpan timeSpan = DateTime.Now - lastRechargeTime;

            if (totalHelpExtend == 0 && timeSpan.TotalSeconds >= 0)
            {
                PlayerPrefs.SetInt(helpExtendDataName, 1);
                totalHelpExtend = PlayerPrefs.GetInt(helpExtendDataName);
            }
        }

        #endregion

        // On first run the inspector events are saved whole. Later runs copy only the progress
        // fields from the saved JSON onto the inspector array, matched by index, so the
        // definitions always come from the inspector.
        if (!PlayerPrefs.HasKey(timeTrialRegulerDataName))
        {
            string serializeEvents = JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);
            print(serializeEvents);
            PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, serializeEvents);
        }
        else
        {
            TimeTrialEvent[] events = JsonConvert.DeserializeObject<TimeTrialEvent[]>(PlayerPrefs.GetString(timeTrialRegulerDataName));
            for (int e = 0; e < events.Length; e++)
            {
                timeTrialEvents[e].isOpen = events[e].isOpen;
                timeTrialEvents[e].isOpenNotif = events[e].isOpenNotif;
                timeTrialEvents[e].totalPlay = events[e].totalPlay;
                timeTrialEvents[e].totalPlayDay = events[e].totalPlayDay;
                timeTrialEvents[e].maxScores = events[e].maxScores;
                timeTrialEvents[e].lastScores = events[e].lastScores;

                timeTrialEvents[e].lastRefreshAdsDate = events[e].lastRefreshAdsDate;
                timeTrialEvents[e].lastRefreshCoinDate = events[e].lastRefreshCoinDate;
                timeTrialEvents[e].lastRewardClaimDate = events[e].lastRewardClaimDate;
                timeTrialEvents[e].lastRewardClaimDateText = events[e].lastRewardClaimDateText;

                timeTrialEvents[e].isRefreshAds = events[e].isRefreshAds;

                // Reward claim flags are matched by position within each event's rewards array.
                for (int r = 0; r < events[e].rewards.Length; r++)
                {
                    timeTrialEvents[e].rewards[r].isClaimed = events[e].rewards[r].isClaimed;
                }
            }
        }

        if (!PlayerPrefs.HasKey(timeTrialSpecialDataName))
        {
            string specialEvents = JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents);
            print(specialEvents);
            PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, specialEvents);
        }
        else
        {
            TimeTrialEvent[] events = JsonConvert.DeserializeObject<TimeTrialEvent[]>(PlayerPrefs.GetString(timeTrialSpecialDataName));
            for (int e = 0; e < events.Length; e++)
            {

                specialTimeTrialEvents[e].isOpen = events[e].isOpen;
                specialTimeTrialEvents[e].isOpenNotif = events[e].isOpenNotif;
                specialTimeTrialEvents[e].totalPlay = events[e].totalPlay;
                specialTimeTrialEvents[e].totalPlayDay = events[e].totalPlayDay;
                specialTimeTrialEvents[e].maxScores = events[e].maxScores;
                specialTimeTrialEvents[e].lastScores = events[e].lastScores;

                specialTimeTrialEvents[e].lastRefreshAdsDate = events[e].lastRefreshAdsDate;
                specialTimeTrialEvents[e].lastRefreshCoinDate = events[e].lastRefreshCoinDate;
                specialTimeTrialEvents[e].lastRewardClaimDate = events[e].lastRewardClaimDate;
                specialTimeTrialEvents[e].lastRewardClaimDateText = events[e].lastRewardClaimDateText;

                specialTimeTrialEvents[e].isRefreshAds = events[e].isRefreshAds;

                for (int r = 0; r < events[e].rewards.Length; r++)
                {
                    specialTimeTrialEvents[e].rewards[r].isClaimed = events[e].rewards[r].isClaimed;
                }
            }            
        }

        //change id of special tt
        for (int i = 0; i < specialTimeTrialEvents.Length; i++)
        {
            specialTimeTrialEvents[i].id = i;
            if (i == 0)
            {
                specialTimeTrialEvents[i].checkPointCategoryId = 0;
            }
        }
        PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents));

        // Daily reset for regular events: rewards become claimable again, the ads refresh flag
        // clears, and the refresh cost returns to 10 once the day is past each stored date. The
        // result is saved straight after.
        foreach (TimeTrialEvent item in timeTrialEvents)
        {
            if (System.DateTime.Now.Date > item.lastRewardClaimDate)
            {
                foreach (TTReward reward in item.rewards)
                {
                    reward.isClaimed = false;
                }
            }
            if (System.DateTime.Now.Date > item.lastRefreshAdsDate)
            {
                item.isRefreshAds = false;
            }

            if(System.DateTime.Now.Date > item.lastRefreshCoinDate.Date)
            {
                item.refreshCost = 10;
            }
        }
        PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents));

        // Special events only get the reward reset, not the ads or cost resets applied to regular
        // events.
        foreach (TimeTrialEvent item in specialTimeTrialEvents)
        {
            if (System.DateTime.Now.Date > item.lastRewardClaimDate)
            {
                foreach (TTReward reward in item.rewards)
                {
                    reward.isClaimed = false;
                }
            }
        }
        PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents));


        #endregion
    }

    [ContextMenu("DeleteAllKey")]
    public void DeleteAllPlayerPrefKey ()
    {
        // Wipes every stored key, including progress and balances. It is exposed through the
        // inspector context menu.
        PlayerPrefs.DeleteAll();
    }

    #endregion

    #region COIN

    /// <summary>
    /// Overwrites the balance, persists it, and tweens coinAnimate from its current value to the
    /// new one.
    /// </summary>
    public void SetCoin (int coin)
    {
        coinCurrent = coin;
        PlayerPrefs.SetInt(coinName, coinCurrent);

        DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrent, 0.4f);
    }

    //add coin
    public void AddCoin (int coin)
    {
        // Outside the tutorial the real balance changes. Inside it the tutorial balance changes
        // and drives the display, and the real balance only follows while firstPlay is still 0.
        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            coinCurrent = coinCurrent + coin;
            DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrent, 0.4f);
            PlayerPrefs.SetInt(coinName, coinCurrent);
        }
        else
        {
            coinCurrentTutor = coinCurrentTutor + coin;
            DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrentTutor, 0.4f);
            if (PlayerPrefs.GetInt("firstPlay") == 0)
            {
                coinCurrent = coinCurrent + coin;
                PlayerPrefs.SetInt(coinName, coinCurrent);
            }
        }

    }

    //keep track of coin, remove when used
    public void SpendCoin (int coin)
    {
        // Same scene split as AddCoin. Spending outside the tutorial is logged, with an extra
        // event when the balance falls below 10. For example, spending 5 from 12 leaves 7 and logs
        // both events.
        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            coinCurrent = coinCurrent - coin;
            PlayerPrefs.SetInt(coinName, coinCurrent);
            DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrent, 0.4f);

            AnalyticsManager.Instance.LogSpendCoin(coin);

            if (coinCurrent < 10)
            {
                AnalyticsManager.Instance.LogCoinBelowTen();
            }
        }
        else
        {
            coinCurrentTutor = coinCurrentTutor - coin;
            DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrentTutor, 0.4f);
            if (PlayerPrefs.GetInt("firstPlay") == 0)
            {
                coinCurrent = coinCurrent - coin;
                DOTween.To(() => coinAnimate, (i) => coinAnimate = i, coinCurrent, 0.4f);
                PlayerPrefs.SetInt(coinName, coinCurrent);
            }
        }
    }

    #endregion

    #region GIFT

    /// <summary>
    /// Same persist-and-tween pattern as SetCoin, applied to gifts.
    /// </summary>
    public void SetGift (int gift)
    {
        giftCurrent = gift;
        PlayerPrefs.SetInt(giftName, giftCurrent);

        DOTween.To(() => giftAnimate, (i) => giftAnimate = i, giftCurrent, 0.4f);
    }

    //add gift
    public void AddGift (int gift)
    {

        // Gifts are added outside the tutorial, or inside it only while firstPlay is still 0.
        if (SceneManager.GetActiveScene().name != "Tutorial"
            || PlayerPrefs.GetInt("firstPlay") == 0)
        {
            giftCurrent = giftCurrent + gift;
            PlayerPrefs.SetInt(giftName, giftCurrent);

            DOTween.To(() => giftAnimate, (i) => giftAnimate = i, giftCurrent, 0.4f);
        }
    }

    //keep track of gift, remove when used
    public void TakeGift (int gift)
    {
        // Persists the reduced count without starting a tween, so giftAnimate is left where it
        // was.
        giftCurrent = giftCurrent - gift;
        PlayerPrefs.SetInt(giftName, giftCurrent);

    }

    #endregion

    #region CHECK COIN AVAIL

    /// <summary>
    /// Only the reveal check looks at the tutorial balance. EnoughCoinSolve always compares the
    /// real balance with coinSolve.
    /// </summary>
    public bool EnoughCoinReveal ()
    {
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            return coinCurrentTutor >= coinRevealTutor;
        }
        else
        {
            return coinCurrent >= coinReveal;
        }
    }

    public bool EnoughCoinSolve ()
    {
        return coinCurrent >= coinSolve;
    }

    #endregion

    #region DATA LOAD FROM RESOURCES

    /// <summary>
    /// A file wrapped as {"data":{"category":[...]}} is unwrapped. Anything else is parsed as a
    /// bare category list. The JSON that was used is also saved under dataName, so later launches
    /// load it from PlayerPrefs.
    /// </summary>
    void GetDataFromResources (string path)
    {
        TextAsset loadCategories = (TextAsset)Resources.Load(path, typeof(TextAsset));

        if (loadCategories.text.Contains("\"data\":"))
        {
            JObject jsonContent = JObject.Parse(loadCategories.text);
            categories = JsonConvert.DeserializeObject<List<Category>>(jsonContent["data"]["category"].ToString());
            PlayerPrefs.SetString(dataName, jsonContent["data"]["category"].ToString());
        }
        else
        {
            categories = JsonConvert.DeserializeObject<List<Category>>(loadCategories.text);
            PlayerPrefs.SetString(dataName, loadCategories.text);
        }
    }

    /// <summary>
    /// Upgrade merge: loads the newer catalogue, carries the player's progress over from the saved
    /// one, and replaces both the in-memory and stored catalogue with the result. Progress is
    /// matched by crossword id, and package unlock state by flat package position.
    /// </summary>
    void GetDataUpdateFromResources (string path)
    {
        TextAsset loadCategories = (TextAsset)Resources.Load(path, typeof(TextAsset));

        if (loadCategories.text.Contains("\"data\":"))
        {
            JObject jsonContent = JObject.Parse(loadCategories.text);
            categoriesUpdate = JsonConvert.DeserializeObject<List<Category>>(jsonContent["data"]["category"].ToString());
        }
        else
        {
            categoriesUpdate = JsonConvert.DeserializeObject<List<Category>>(loadCategories.text);
        }

        //save question by id
        foreach (Category c in categories)
        {
            foreach (Package p in c.package)
            {
                foreach (Crossword cw in p.crossword)
                {
                    string crosswordSerialize = JsonConvert.SerializeObject(cw);
                    print("save crossword by id " + cw.crossword_id + "-->" + crosswordSerialize);
                    PlayerPrefs.SetString("cr" + cw.crossword_id, crosswordSerialize);
                }
            }
        }

        // Only categories whose index also exists in the saved list are merged. The loop stops at
        // the first new category beyond that count.
        for (int c = 0; c < categoriesUpdate.Count; c++)
        {
            if (c < categories.Count)
            {
                for (int p = 0; p < categoriesUpdate[c].package.Count; p++)
                {
                    int totalSolvedQuestion = 0;
                    int totalQuestion = 0;

                    for (int cr = 0; cr < categoriesUpdate[c].package[p].crossword.Count; cr++)
                    {
                        int currentCrosswordId = categoriesUpdate[c].package[p].crossword[cr].crossword_id;

                        //check if has saved data
                        if (PlayerPrefs.HasKey("cr" + currentCrosswordId))
                        {
                            Crossword prevCW = GetCrosswordById(currentCrosswordId);
                            categoriesUpdate[c].package[p].crossword[cr].totalLontongAnswer = prevCW.totalLontongAnswer;
                            categoriesUpdate[c].package[p].crossword[cr].totalLontongReveal = prevCW.totalLontongReveal;

                            for (int q = 0; q < categoriesUpdate[c].package[p].crossword[cr].question.Count; q++)
                            {
                                // Question state is copied by position within the crossword, not
                                // by question id.
                                categoriesUpdate[c].package[p].crossword[cr].question[q].isSolved = prevCW.question[q].isSolved;
                                categoriesUpdate[c].package[p].crossword[cr].question[q].openText = prevCW.question[q].openText;
                                categoriesUpdate[c].package[p].crossword[cr].question[q].bonusClaimed = prevCW.question[q].bonusClaimed;
                                // Only when appVersion is 15: bonus questions in a crossword that
                                // counts as fully solved are marked as claimed.
                                if (appVersion == 15 &&
                                    categoriesUpdate[c].package[p].crossword[cr].solvedQuestion(false) == categoriesUpdate[c].package[p].crossword[cr].totalQuestion(false) &&
                                    categoriesUpdate[c].package[p].crossword[cr].question[q].hasBonus)
                                {
                                    categoriesUpdate[c].package[p].crossword[cr].question[q].bonusClaimed = true;
                                }
                            }
                        }

                        totalSolvedQuestion += categoriesUpdate[c].package[p].crossword[cr].solvedQuestion(false);
                        totalQuestion += categoriesUpdate[c].package[p].crossword[cr].totalQuestion(false);
                    }
                    // Package progress is a rounded percentage of solved questions. For example, 7
                    // solved of 12 gives 58.33, which rounds to 58.
                    categoriesUpdate[c].package[p].progress = Mathf.RoundToInt((float)totalSolvedQuestion / totalQuestion * 100);
                }
            }
            else
            {
                break;
            }
        }

        List<Package> packages = new List<Package>();
        foreach (Category c in categories)
        {
            foreach (Package p in c.package)
            {
                packages.Add(p);
            }
        }

        // Packages are paired by their order across all categories. For example, the fourth
        // package in the new data takes isOpen and goldGiftClaimed from the fourth saved package.
        // New packages past the saved count keep their values from the resource.
        int packageIndex = 0;

        foreach (Category c in categoriesUpdate)
        {
            foreach (Package p in c.package)
            {
                if (packageIndex < packages.Count)
                {
                    p.isOpen = packages[packageIndex].isOpen;
                    p.goldGiftClaimed = packages[packageIndex].goldGiftClaimed;
                    packageIndex++;
                }
            }
        }

        categories = categoriesUpdate;

        string serializedData = JsonConvert.SerializeObject(categories);
        PlayerPrefs.SetString(dataName, serializedData);
    }

    /// <summary>
    /// Unlike the catalogue, the tutorial file's "data" node is the crossword itself.
    /// </summary>
    public void GetDataTutorial ()
    {
        string path = "tutorial";

        TextAsset loadTutorialCrossword = (TextAsset)Resources.Load(path, typeof(TextAsset));

        if (loadTutorialCrossword.text.Contains("\"data\":"))
        {

            JObject jsonContent = JObject.Parse(loadTutorialCrossword.text);

            tutorialCrossword = JsonConvert.DeserializeObject<Crossword>(jsonContent["data"].ToString());
        }
        else
        {
            tutorialCrossword = JsonConvert.DeserializeObject<Crossword>(loadTutorialCrossword.text);
        }
    }

    /// <summary>
    /// Reads the snapshot stored under "cr" plus the id, which GetDataUpdateFromResources writes.
    /// </summary>
    public Crossword GetCrosswordById (int id)
    {
        string crosswordKey = "cr" + id;
        string crossword = PlayerPrefs.GetString(crosswordKey);
        print("get crossword by id " + id + "-->" + crossword);
        return JsonConvert.DeserializeObject<Crossword>(crossword);
    }

    #endregion

    #region SAVE PROGRESS

    /// <summary>
    /// Counts fully solved crosswords starting from 1, so the stored analytics total is the count
    /// and the gift balance is the count plus one. For example, 4 solved stores 4 and sets gifts to
    /// 5. SetGift is skipped when the gift balance already matches.
    /// </summary>
    public void CheckGiftPoint ()
    {
        int solvedCrossword = 1;

        foreach (Category c in categories)
        {
            foreach (Package p in c.package)
            {
                foreach (Crossword cr in p.crossword)
                {
                    if (cr.totalQuestion(false) == cr.solvedQuestion(false))
                    {
                        solvedCrossword++;
                    }
                }
            }
        }

        PlayerPrefs.SetInt(AnalyticsManager.Instance.prefTotalCrosswordCompleted, solvedCrossword - 1);
        AnalyticsManager.Instance.totalCrosswordCompleted = solvedCrossword - 1;

        if (giftCurrent != solvedCrossword)
        {
            SetGift(solvedCrossword);
        }
    }

    #endregion

    // Update is called once per frame
    void Update ()
    {
        // Android back key. In scenes after build index 3 it presses whatever "ButtonBack" exists,
        // but only while no panel is open. Scene 6 first saves crossword progress. Scene 3 opens
        // the exit panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (SceneManager.GetActiveScene().buildIndex > 3 && panelActive == false)
            {
                if (SceneManager.GetActiveScene().buildIndex == 6)
                {
                    CrosswordManager.Instance.SavePlayerPrefs();
                }

                if (GameObject.Find("ButtonBack") != null)
                {
                    Button btnBack = GameObject.Find("ButtonBack").GetComponent<Button>();

                    print("back woy " + btnBack.name);

                    btnBack.onClick.Invoke();
                }
            }
            else if (SceneManager.GetActiveScene().buildIndex == 3 && panelActive == false)
            {
                ExitPanel.Instance.ShowPanel();
            }
        }

        lifeTime = lifeTime + Time.deltaTime;

        // Counts down by frame time and clamps to 0 rather than going negative. For example, 0.01
        // s left with a 0.016 s frame becomes 0.
        if (rechargeTimer >= Time.deltaTime)
        {
            rechargeTimer = rechargeTimer - Time.deltaTime;
        }
        else
        {
            rechargeTimer = 0;
        }
    }

    /// <summary>
    /// Saves everything CheckRechargeTimer and CheckPlayerPref read on the next launch, then
    /// schedules the recharge, 24-hour reminder and event notifications.
    /// </summary>
    void OnApplicationQuit ()
    {
        PlayerPrefs.SetFloat("lifeTime", lifeTime);
        // The play date is stored in the sortable ISO form and read back with DateTime.Parse in
        // CheckRechargeTimer, which reads that form whatever the device culture.
        PlayerPrefs.SetString("lastPlayDate", System.DateTime.Now.ToString("s"));
        PlayerPrefs.SetFloat("lastRechargeTimer", rechargeTimer);
        PlayerPrefs.SetInt("freeInterstitial", freeInterstitial);

        if (rechargeTimer > 0)
        {
            ScheduleNotifAndroid(1, rechargeTimer, "Hadiah sudah siap!", "Ambil hadiah dari Pak Teka sekarang juga!");
        }
        ScheduleNotifAndroid(3, 86400, "TTS Pak Teka menunggumu!", "Mainkan dan jawab pertanyaan dari Pak Teka sekarang juga!");

        // Event flags default to 0 when unset, so notifications are scheduled until the matching
        // open or reward flag is stored as nonzero.
        bool noEdisiSpesial2 = PlayerPrefs.GetInt("openEdisiSpesial2" + timeTrialEventId) == 0;
        bool noEdisiSpesial3 = PlayerPrefs.GetInt("openEdisiSpesial3" + timeTrialEventId) == 0;

        bool noRewardQurban2018 = PlayerPrefs.GetInt("rewardQurban2018") == 0;
        bool noRewardMerdeka2018 = PlayerPrefs.GetInt("rewardMerdeka2018") == 0;

        if (noEdisiSpesial2)
        {
            // Uses the first entry, in array order, that is still in the future, then stops. Once
            // all dates have passed, nothing is scheduled for that id.
            foreach (UDateTime time in timeTrial2NotifTimes)
            {
                if (System.DateTime.Now < time.dateTime)
                {
                    TimeSpan ts = time.dateTime - System.DateTime.Now;
                    ScheduleNotifAndroid(42, (float)ts.TotalSeconds, "TTS baru Pak Teka sudah siap", "Mainkan TTS terbaru dan dapatkan hadiahnya!");
                    break;
                }
            }
        }

        if (noEdisiSpesial3)
        {
            foreach (UDateTime time in timeTrial3NotifTimes)
            {
                if (System.DateTime.Now < time.dateTime)
                {
                    TimeSpan ts = time.dateTime - System.DateTime.Now;
                    ScheduleNotifAndroid(43, (float)ts.TotalSeconds, "TTS baru Pak Teka sudah siap", "Mainkan TTS terbaru dan dapatkan hadiahnya!");
                    break;
                }
            }
        }

        if (noRewardQurban2018)
        {
            foreach (UDateTime time in qurbanDate)
            {
                if (System.DateTime.Now < time.dateTime)
                {
                    TimeSpan ts = time.dateTime - System.DateTime.Now;
                    ScheduleNotifAndroid(6, (float)ts.TotalSeconds, "Selamat hari raya Idul Adha!", "Ambil hadiah dari Pak Teka sekarang juga!");
                    break;
                }
            }
        }

        if (noRewardMerdeka2018)
        {
            foreach (UDateTime time in merdekaDate)
            {
                if (System.DateTime.Now < time.dateTime)
                {
                    TimeSpan ts = time.dateTime - System.DateTime.Now;
                    ScheduleNotifAndroid(17, (float)ts.TotalSeconds, "Selamat HUT RI ke 73!", "Ambil hadiah dari Pak Teka sekarang juga!");
                    break;
                }
            }
        }

        // The Lebaran notification has no stored flag check, and is scheduled whenever its date is
        // still ahead.
        if (System.DateTime.Now < lebaranDate.dateTime)
        {
            TimeSpan ts = lebaranDate.dateTime - System.DateTime.Now;
            ScheduleNotifAndroid(5, (float)ts.TotalSeconds, "Selamat hari raya Idul Fitri", "Ambil hadiah dari Pak Teka sekarang juga!");
        }

    }

    /// <summary>
    /// Losing focus does the same saving and scheduling as quitting, since a backgrounded mobile
    /// app may be killed without OnApplicationQuit. Regaining focus recomputes the recharge timer
    /// from the gap and removes the reminder.
    /// </summary>
    void OnApplicationFocus (bool hasFocus)
    {
        if (hasFocus == false)
        {
            PlayerPrefs.SetFloat("lifeTime", lifeTime);
            PlayerPrefs.SetString("lastPlayDate", System.DateTime.Now.ToString("s"));
            PlayerPrefs.SetFloat("lastRechargeTimer", rechargeTimer);
            PlayerPrefs.SetInt("freeInterstitial", freeInterstitial);

            if (rechargeTimer > 0)
            {
                ScheduleNotifAndroid(1, rechargeTimer, "Hadiah sudah siap!", "Ambil hadiah dari Pak Teka sekarang juga!");
            }

            ScheduleNotifAndroid(3, 86400, "TTS Pak Teka menunggumu!", "Mainkan dan jawab pertanyaan dari Pak Teka sekarang juga!");

            bool noEdisiSpesial2 = PlayerPrefs.GetInt("openEdisiSpesial2" + timeTrialEventId) == 0;
            bool noEdisiSpesial3 = PlayerPrefs.GetInt("openEdisiSpesial3" + timeTrialEventId) == 0;

            bool noRewardQurban2018 = PlayerPrefs.GetInt("rewardQurban2018") == 0;
            bool noRewardMerdeka2018 = PlayerPrefs.GetInt("rewardMerdeka2018") == 0;

            if (noEdisiSpesial2)
            {
                foreach (UDateTime time in timeTrial2NotifTimes)
                {
                    if (System.DateTime.Now < time.dateTime)
                    {
                        TimeSpan ts = time.dateTime - System.DateTime.Now;
                        ScheduleNotifAndroid(42, (float)ts.TotalSeconds, "TTS baru Pak Teka sudah siap", "Mainkan TTS terbaru dan dapatkan hadiahnya!");
                        break;
                    }
                }
            }

            if (noEdisiSpesial3)
            {
                foreach (UDateTime time in timeTrial3NotifTimes)
                {
                    if (System.DateTime.Now < time.dateTime)
                    {
                        TimeSpan ts = time.dateTime - System.DateTime.Now;
                        ScheduleNotifAndroid(43, (float)ts.TotalSeconds, "TTS baru Pak Teka sudah siap", "Mainkan TTS terbaru dan dapatkan hadiahnya!");
                        break;
                    }
                }
            }

            if (noRewardQurban2018)
            {
                foreach (UDateTime time in qurbanDate)
                {
                    if (System.DateTime.Now < time.dateTime)
                    {
                        TimeSpan ts = time.dateTime - System.DateTime.Now;
                        ScheduleNotifAndroid(6, (float)ts.TotalSeconds, "Selamat hari raya Idul Adha!", "Ambil hadiah dari Pak Teka sekarang juga!");
                        break;
                    }
                }
            }

            if (noRewardMerdeka2018)
            {
                foreach (UDateTime time in merdekaDate)
                {
                    if (System.DateTime.Now < time.dateTime)
                    {
                        TimeSpan ts = time.dateTime - System.DateTime.Now;
                        ScheduleNotifAndroid(17, (float)ts.TotalSeconds, "Selamat HUT RI ke 73!", "Ambil hadiah dari Pak Teka sekarang juga!");
                        break;
                    }
                }
            }

            if (System.DateTime.Now < lebaranDate.dateTime)
            {
                TimeSpan ts = lebaranDate.dateTime - System.DateTime.Now;
                ScheduleNotifAndroid(5, (float)ts.TotalSeconds, "Selamat hari raya Idul Fitri", "Ambil hadiah dari Pak Teka sekarang juga!");
            }

            // Notification 3 was already scheduled above. Because ScheduleNotifAndroid cancels by
            // id first, this call replaces it rather than adding a second one.
            ScheduleNotifAndroid(3, 86400, "TTS Pak Teka menunggumu!", "Mainkan dan jawab pertanyaan dari Pak Teka sekarang juga!");
        }
        else
        {
            // Recomputes the timer from lastPlayDate, so the time spent in the background counts
            // against the recharge.
            CheckRechargeTimer();
            LocalNotification.CancelNotification(3);
        }
    }
}
