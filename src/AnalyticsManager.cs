/*
 * Keeps persistent gameplay, ad, coin and purchase counters in PlayerPrefs and reports them as
 * Google Analytics events, each built with EventHitBuilder from a category, action, label and
 * sometimes a numeric value. Start creates any missing PlayerPrefs keys on a first launch, sending
 * a baseline event for several of them, and then loads all counters into the public fields. The
 * Log methods increment those fields and write them straight back, so they rely on Start having
 * run first. Update compares GlobalScript's play time with a moving checkpoint to report total
 * play time in steps. Other callers can reach the methods through the static Instance; most of
 * them send one event, and some are limited by modulo rules, thresholds or one-time flags kept in
 * PlayerPrefs.
 */
using UnityEngine;

/// <summary>
/// Start and every Log method dereference googleAnalytics, so that field must be set before Start
/// runs.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Start sets this only while it is null, so the first instance to start keeps it and a later
    /// instance never replaces it.
    /// </summary>
    public static AnalyticsManager Instance;

    public GoogleAnalyticsV4 googleAnalytics;

    [Space(5), Header("Progress"), Space(5)]
    [Tooltip("In Seconds")]
    public float lifeTime;
    [Tooltip("In Seconds")]
    public float checkPointTime;
    /// <summary>
    /// Start seeds this to 3 on a new install, so the first LogOpenEdition call reports edition
    /// "04".
    /// </summary>
    public int totalEditionOpened;
    /// <summary>
    /// Loaded in Start and used only as the edition number in LogCompleteEdition's labels; no
    /// method here changes it.
    /// </summary>
    public int totalEditionCompleted;
    public int totalCrosswordCompleted;
    public int totalQuestionSolved;

    [Space(5), Header("Ads & Coin"), Space(5)]
    public int totalPlayAds;
    public int totalCoinUse;
    /// <summary>
    /// One-time flag set by LogCoinBelowTen and kept in PlayerPrefs under prefCoinBelowTen.
    /// </summary>
    public bool coinBelowTen;

    [Space(5), Header("IAP"), Space(5)]
    public int totalBuy;
    /// <summary>
    /// Running sum of the prices passed to LogBuyIAP. That method reports it in steps of whole
    /// thousands.
    /// </summary>
    public int totalBuyInIdr;
    /// <summary>
    /// This is true while no purchase has been recorded, because Start maps a stored 0 (or a
    /// missing key) to true.
    /// </summary>
    public bool firstBuy;
    public bool isBuyingToday;

    [Space(5), Header("Tutorial"), Space(5)]
    public string[] tutorialLabels;

    [Space(5), Header("Player Prefs"), Space(5)]
    public string prefLifeTime = "lifeTime";
    public string prefCheckPointTime = "checkPointTime";
    public string prefTotalEditionOpened = "totalEditionOpened";
    public string prefTotalEditionCompleted = "totalEditionCompleted";
    public string prefTotalCrosswordCompleted = "totalCrosswordCompleted";
    public string prefTotalQuestionSolved = "totalQuestionSolved";
    public string prefTotalPlayAds = "totalPlayAds";
    public string prefTotalCoinUse = "totalCoinUse";
    public string prefTotalBuy = "totalBuy";
    public string prefTotalBuyInIdr = "totalBuyInIdr";
    public string prefFirstBuy = "firstBuy";
    public string prefCoinBelowTen = "firstCoinBelowTen";
    public string prefIsBuyingToday = "isBuyingToday";
    /// <summary>
    /// Read by LogBuyIAP for the first purchase and by LogRechargeClaim3 when no claim has been
    /// stored yet.
    /// </summary>
    public string prefFirstPlayDate = "firstPlayDate";
    public string prefLastBuyDate = "lastBuyDate";
    /// <summary>
    /// LogRechargeClaim writes this only after both interval methods have read the previous value.
    /// </summary>
    public string prefLastRechargeClaimDate = "lastRechargeClaimDate";
    public string prefFirstOpenWardrobe = "firstOpenWardrobe";
    public string prefFirstOpenWardrobeCoin100 = "firstOpenWardrobeCoin100";
    public string prefFirstWardrobeInteraction = "firstWardrobeInteraction";
    public string prefFirstUnlockEvent = "firstUnlockEvent";
    public string prefFirstPlayTimeTrial = "firstPlayTimeTrial";
    public string prefFirstUseTimeExtend = "firstUseTimeExtend";
    public string prefFirstUseSkip = "firstUseSkip";

    // Use this for initialization
    void Start()
    {
        // A second AnalyticsManager that starts later leaves Instance pointing at the first one.
        if (Instance == null)
        {
            Instance = this;
        }

        // The first-play date is written once and never overwritten. LogBuyIAP and
        // LogRechargeClaim3 measure elapsed time from it. It is written in the sortable ISO form,
        // which DateTime.Parse reads back whatever the device culture.
        if (!PlayerPrefs.HasKey(prefFirstPlayDate))
        {
            PlayerPrefs.SetString(prefFirstPlayDate, System.DateTime.Now.ToString("s"));
        }

        // Seeds play time at zero and sends the zero-time baseline once per install.
        if (!PlayerPrefs.HasKey(prefLifeTime))
        {
            PlayerPrefs.SetFloat(prefLifeTime, 0);
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total Waktu Bermain")
            .SetEventLabel("00:00"));
        }

        if (!PlayerPrefs.HasKey(prefCheckPointTime))
        {
            // The first checkpoint is 600 seconds, that is ten minutes of play.
            PlayerPrefs.SetFloat(prefCheckPointTime, 600);
        }

        if (!PlayerPrefs.HasKey(prefTotalEditionOpened))
        {
            // Sends four events labelled "00", "01", "02" and "03", one for each edition counted
            // as open from the start.
            for (int i = 0; i < 4; i++)
            {
                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Progress")
                .SetEventAction("Edisi yang terbuka")
                .SetEventLabel("0" + i));
            }

            // Stores 3, the last label sent above, so LogOpenEdition goes on from "04".
            PlayerPrefs.SetInt(prefTotalEditionOpened, 3);
        }

        // The "0000" label has the same four-digit width as the {0:0000} format in
        // LogSolveQuestion, so all labels of this action sort together.
        if (!PlayerPrefs.HasKey(prefTotalQuestionSolved))
        {
            PlayerPrefs.SetInt(prefTotalQuestionSolved, 0);

            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total Soal Terjawab")
            .SetEventLabel("0000"));
        }

        // Three digits, matching the {0:000} format in LogCompleteCrossword.
        if (!PlayerPrefs.HasKey(prefTotalCrosswordCompleted))
        {
            PlayerPrefs.SetInt(prefTotalCrosswordCompleted, 0);

            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total TTS Selesai")
            .SetEventLabel("000"));
        }

        // Two digits, matching the {0:00} format LogBuyIAP uses for the purchase count.
        if (!PlayerPrefs.HasKey(prefTotalBuy))
        {
            PlayerPrefs.SetInt(prefTotalBuy, 0);

            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("IAP")
            .SetEventAction("Total Pembelian IAP")
            .SetEventLabel("00"));
        }

        // Three digits, matching the thousands labels sent by the loop in LogBuyIAP.
        if (!PlayerPrefs.HasKey(prefTotalBuyInIdr))
        {
            PlayerPrefs.SetInt(prefTotalBuyInIdr, 0);

            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("IAP")
            .SetEventAction("Total Pembelian IAP (RP in 3K)")
            .SetEventLabel("000"));
        }

        // Loading happens after seeding, so the seeded keys exist. Keys that are never seeded,
        // such as totalEditionCompleted, totalPlayAds and totalCoinUse, read as 0 through
        // PlayerPrefs' default.
        lifeTime = PlayerPrefs.GetFloat(prefLifeTime);
        checkPointTime = PlayerPrefs.GetFloat(prefCheckPointTime);
        totalEditionOpened = PlayerPrefs.GetInt(prefTotalEditionOpened);
        totalEditionCompleted = PlayerPrefs.GetInt(prefTotalEditionCompleted);
        totalCrosswordCompleted = PlayerPrefs.GetInt(prefTotalCrosswordCompleted);
        totalQuestionSolved = PlayerPrefs.GetInt(prefTotalQuestionSolved);
        totalPlayAds = PlayerPrefs.GetInt(prefTotalPlayAds);
        totalCoinUse = PlayerPrefs.GetInt(prefTotalCoinUse);
        totalBuy = PlayerPrefs.GetInt(prefTotalBuy);
        totalBuyInIdr = PlayerPrefs.GetInt(prefTotalBuyInIdr);
        // LogBuyIAP writes 1 on the first purchase, which makes this false on later launches.
        firstBuy = PlayerPrefs.GetInt(prefFirstBuy) == 0;
        // A stored 1 from LogCoinBelowTen reads back as true, so the one-time event is not sent
        // again after a restart.
        coinBelowTen = PlayerPrefs.GetInt(prefCoinBelowTen) == 0 ? false : true;
        isBuyingToday = PlayerPrefs.GetInt(prefIsBuyingToday) == 0 ? false : true;
    }

    // Update is called once per frame
    void Update()
    {
        // Only one checkpoint is passed per frame. If play time is far ahead, for example after
        // restored progress, the checkpoints catch up over several frames, one event each.
        if (GlobalScript.Instance.lifeTime >= checkPointTime)
        {
            // The label is the checkpoint that was just reached, not the exact play time.
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total Waktu Bermain")
            .SetEventLabel(checkPointTime.FormatTimeHM()));

            // The marks go 600, 1200, …, 3000, 3600. At 3600 the test fails, so the next marks are
            // 7200, 10800 and so on, one per hour.
            if (checkPointTime < 3600)
            {
                checkPointTime += 600;
            }
            else
            {
                checkPointTime += 3600;
            }

            // Saving the advanced checkpoint stops a restart from sending the same mark again.
            PlayerPrefs.SetFloat(prefCheckPointTime, checkPointTime);
        }
    }

    /// <summary>
    /// Editor-only check from the Inspector context menu. It compares two ways of turning a float
    /// into a long.
    /// </summary>
    [ContextMenu("Test Float")]
    public void TestFloat()
    {
        int a = 6;
        int b = 36;

        // Casting before the division avoids integer division. 6/36 would give 0, while the float
        // result is about 16.67.
        float divide = (float)a / (float)b * 100;

        print(divide.ToString());

        // A cast truncates, so c is 16, while Convert.ToInt64 rounds to the nearest value, so d is
        // 17.
        long c = (long)divide;
        long d = System.Convert.ToInt64(divide);

        print(c.ToString());
        print(d.ToString());
    }

    public void LogOpenEdition()
    {
        totalEditionOpened++;

        PlayerPrefs.SetInt(prefTotalEditionOpened, totalEditionOpened);

        // Uses the same two-digit label format as the editions seeded in Start.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Edisi yang terbuka")
            .SetEventLabel(string.Format("{0:00}", totalEditionOpened)));
    }

    public void LogSolveQuestion()
    {
        totalQuestionSolved++;

        PlayerPrefs.SetInt(prefTotalQuestionSolved, totalQuestionSolved);

        // Every solved question is counted and saved, but an event goes out only on multiples of
        // ten; the 10th solved question sends "0010".
        if (totalQuestionSolved % 10 == 0)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total Soal Terjawab")
            .SetEventLabel(string.Format("{0:0000}", totalQuestionSolved)));
        }
    }

    /// <summary>
    /// The caller supplies how many letters were revealed with the lontong currency and with ads,
    /// and the crossword's letter count. The method uses them for per-crossword value events and a
    /// difficulty percentage.
    /// </summary>
    public void LogCompleteCrossword(string crosswordName, int lontongReveal, int adsReveal, int lontongAnswer, int totalChar)
    {
        totalCrosswordCompleted++;

        PlayerPrefs.SetInt(prefTotalCrosswordCompleted, totalCrosswordCompleted);

        // total puzzle completed
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Total TTS Selesai")
            .SetEventLabel(string.Format("{0:000}", totalCrosswordCompleted)));

        // total usage ads per crossword
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Bantuan")
            .SetEventLabel("Buka Huruf per TTS dengan Iklan")
            .SetEventValue(adsReveal));

        // total usage lontong per crossword
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Bantuan")
            .SetEventLabel("Buka Huruf per TTS dengan Lontong")
            .SetEventValue(lontongReveal));

        // Difficulty is the revealed share of letters as a percentage. For example, 3 lontong plus
        // 1 ad reveal out of 30 letters is 4/30*100 ≈ 13.33, which Convert.ToInt64 rounds to 13.
        // The float cast keeps 4/30 from becoming 0.
        float f = (float)(lontongReveal + adsReveal) / totalChar * 100;
        long d = System.Convert.ToInt64(f);

        print("tingkat kesulitan " + (lontongReveal + adsReveal) + "/" + totalChar + " : " + d);

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Tingkat Kesulitan per TTS")
            .SetEventLabel(crosswordName)
            .SetEventValue(d));

        // The test checks for exactly 20, so these two snapshots go out once, on the 20th
        // completion. They carry the lifetime totals kept by LogPlayAds and LogSpendCoin.
        if (totalCrosswordCompleted == 20)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Saat 20 TTS Selesai")
            .SetEventLabel("Penggunaan Iklan")
            .SetEventValue(totalPlayAds));

            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Saat 20 TTS Selesai")
            .SetEventLabel("Penggunaan Lontong")
            .SetEventValue(totalCoinUse));
        }
    }

    /// <summary>
    /// Handles a purchase: a one-time first-purchase report, a once-per-24-hours flag, the running
    /// count and amount with thinned-out milestones, and the item and price.
    /// </summary>
    public void LogBuyIAP(string productId, int price)
    {
        print("waktu pembelian");

        // Taken before the last-buy date is read, and stored only after the comparison below has
        // used the old value.
        string dateNow = System.DateTime.Now.ToString("s");

        int day;

        // The first-purchase label is checkPointTime, the next play-time mark not yet reached, so
        // the purchase time is reported in checkpoint steps.
        if (firstBuy)
        {
            firstBuy = false;
            PlayerPrefs.SetInt(prefFirstBuy, 1);

            print("waktu pembelian pertama");

            // waktu pembelian pertama
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Progress")
                .SetEventAction("Waktu Saat Pembelian Pertama")
                .SetEventLabel(checkPointTime.FormatTimeHM()));

            // waktu pembelian pertama playdate
            System.DateTime inDate = System.DateTime.Parse(PlayerPrefs.GetString(prefFirstPlayDate));
            // TimeSpan.Days counts whole days only; a gap of 1 day and 23 hours gives 1.
            System.TimeSpan dur = System.DateTime.Now - inDate;

            day = dur.Days;

            print("waktu pembelian pertama in days real time");

            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Progress")
                .SetEventAction("Waktu Saat Pembelian Pertama (hari real time)")
                .SetEventLabel(string.Format("{0:000}", day)));
        }

        // beli iap sehari sekali
        int day2;

        // Measures whole days since the previous purchase; with no earlier purchase, day2 is 1, so
        // the first purchase always counts.
        if (PlayerPrefs.HasKey(prefLastBuyDate))
        {
            System.DateTime inDate = System.DateTime.Parse(PlayerPrefs.GetString(prefLastBuyDate));
            System.TimeSpan dur = System.DateTime.Now - inDate;

            day2 = dur.Days;
        }
        else
        {
            day2 = 1;
        }

        print("Beli IAP hari ini");

        // This needs a full 24 hours to have passed, not a new calendar day. A purchase at 23:00
        // followed by one at 08:00 the next day gives 0 days and no event.
        if (day2 > 0)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("IAP")
                .SetEventAction("Beli IAP Hari Ini")
                .SetEventLabel("Beli"));
        }

        // Every purchase resets the 24-hour window, even when no event was sent.
        PlayerPrefs.SetString(prefLastBuyDate, dateNow);

        totalBuy++;

        // x and y are the whole thousands before and after adding the price, so the loop below can
        // find each thousand crossed by this purchase.
        int x = totalBuyInIdr / 1000;
        totalBuyInIdr += price;
        int y = totalBuyInIdr / 1000;

        PlayerPrefs.SetInt(prefTotalBuy, totalBuy);
        PlayerPrefs.SetInt(prefTotalBuyInIdr, totalBuyInIdr);

        // total IAP
        if (totalBuy < 15 || totalBuy % 5 == 0)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("IAP")
            .SetEventAction("Total Pembelian IAP")
            .SetEventLabel(string.Format("{0:00}", totalBuy)));
        }

        // total IAP in 3k
        for (int i = x + 1; i <= y; i++)
        {
            if (i % 3 == 0)
            {
                googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("IAP")
                .SetEventAction("Total Pembelian IAP (RP in 3K)")
                .SetEventLabel(string.Format("{0:000}", i)));
            }
        }

        // sold IAP item
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("IAP")
            .SetEventAction("Item IAP Terjual")
            .SetEventLabel(productId));

        // total IAP in idr
        long p = price;

        print("beli IAP " + p);

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Pembelian")
            .SetEventLabel("Pembelian in RP")
            .SetEventValue(price));
    }

    public void LogCoinBelowTen()
    {

        // The caller decides when coins are below ten; this method only makes sure the report is
        // sent once per install.
        if (!coinBelowTen)
        {
            coinBelowTen = true;
            // Convert.ToInt32(true) stores 1, which Start reads back as true.
            PlayerPrefs.SetInt(prefCoinBelowTen, System.Convert.ToInt32(coinBelowTen));
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Jumlah TTS yang Selesai Saat Lontong < 10 Pertama Kali")
            .SetEventLabel(string.Format("{0:000}", totalCrosswordCompleted)));
        }
        //hanya di log sekali saat lontong pertama kali dibawah 10
    }

    /// <summary>
    /// Only adds to the total and saves it; no event goes out. The total is reported once, at the
    /// 20th completed crossword.
    /// </summary>
    public void LogSpendCoin(int value)
    {
        totalCoinUse += value;

        PlayerPrefs.SetInt(prefTotalCoinUse, totalCoinUse);
    }

    /// <summary>
    /// Counts ads without sending an event; LogCompleteCrossword reports the total at its 20th
    /// completion.
    /// </summary>
    public void LogPlayAds()
    {
        totalPlayAds++;

        PlayerPrefs.SetInt(prefTotalPlayAds, totalPlayAds);
    }

    public void LogTutorial(int step)
    {
        // Tutorial steps are sent only while the "firstPlay" key is 0 or missing; this class never
        // writes that key.
        if (PlayerPrefs.GetInt("firstPlay") == 0)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Tutorial")
            .SetEventLabel(tutorialLabels[step]));
        }
    }

    public void LogRewardedVideo()
    {
        // The rewarded-video count lives on GlobalScript and is not saved to PlayerPrefs here.
        GlobalScript.Instance.totalRewardedVideo++;

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Home Video")
            .SetEventLabel(string.Format("{0:00}", GlobalScript.Instance.totalRewardedVideo)));
    }

    public void LogRatePopUp()
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Rate Us")
            .SetEventLabel("Popup Shown"));
    }

    public void LogRateYes()
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Rate Us")
            .SetEventLabel("Answered Rating"));
    }

    /// <summary>
    /// The order matters. Both interval methods read the previous claim date before it is
    /// overwritten with now; saving first would make both intervals close to zero.
    /// </summary>
    public void LogRechargeClaim()
    {
        LogRechargeClaim2();

        // The third interval is measured only when both the current and the initial app version
        // are at least 6.
        if (GlobalScript.Instance.appVersion >= 6 && GlobalScript.Instance.initialAppVersion >= 6)
        {
            LogRechargeClaim3();
        }

        PlayerPrefs.SetString(prefLastRechargeClaimDate, System.DateTime.Now.ToString("s"));
    }

    public void LogRechargeClaim2()
    {
        // On the first claim there is no earlier date, so nothing is sent.
        if (PlayerPrefs.HasKey(prefLastRechargeClaimDate))
        {
            System.DateTime inDate = System.DateTime.Parse(PlayerPrefs.GetString(prefLastRechargeClaimDate));
            System.TimeSpan dur = System.DateTime.Now - inDate;
            // The cast drops partial minutes, so 2 minutes 59 seconds counts as 2.
            int min = (int)dur.TotalMinutes;

            print("recharge claim interval 2 in " + min + "m");

            // 10080 minutes is 7 × 24 × 60, one week; longer gaps are not reported.
            if (min <= 10080)
            {
                googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Lontong Recharge")
            .SetEventLabel("Durasi antar pengambilan 2 dalam menit")
            .SetEventValue(min));
            }
        }
    }

    public void LogRechargeClaim3()
    {
        System.DateTime inDate;

        // With no earlier claim, the interval is measured from the first-play date saved in Start,
        // so a first claim is still reported.
        if (!PlayerPrefs.HasKey(prefLastRechargeClaimDate))
        {
            inDate = System.DateTime.Parse(PlayerPrefs.GetString(prefFirstPlayDate));
        }
        else
        {
            inDate = System.DateTime.Parse(PlayerPrefs.GetString(prefLastRechargeClaimDate));
        }

        System.TimeSpan dur = System.DateTime.Now - inDate;
        int min = (int)dur.TotalMinutes;

        print("recharge claim interval 3 in " + min + "m");

        if (min <= 10080)
        {
            googleAnalytics.LogEvent(new EventHitBuilder()
        .SetEventCategory("Value")
        .SetEventAction("Lontong Recharge")
        .SetEventLabel("Durasi antar pengambilan 3 dalam menit")
        .SetEventValue(min));
        }
    }

    // Home Banner
    public void LogPromoBannerClick(int id)
    {
        print("click banner id " + id);

        // The label is built literally, for example "Click + 3" for id 3.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Home Banner")
            .SetEventAction("Home Banner")
            .SetEventLabel("Click + " + id));
    }

    public void LogPromoBannerImpression(int id)
    {
        print("impression banner id " + id);

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Home Banner")
            .SetEventAction("Home Banner")
            .SetEventLabel("Impression + " + id));
    }

    // Wardrobe
    public void LogFirstOpenWardrobe()
    {
        // The flag is written but not checked here, so each call sends the event again.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Buka"));

        PlayerPrefs.SetInt(prefFirstOpenWardrobe, 1);
    }

    public void LogFirstOpenWardrobeCoin100()
    {
        // The coin amount is not checked here; the caller decides when the player has at least 100
        // coins.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Buka dengan koin >= 100"));

        PlayerPrefs.SetInt(prefFirstOpenWardrobeCoin100, 1);
    }

    public void LogFirstWardrobeInteraction()
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Interaksi"));

        PlayerPrefs.SetInt(prefFirstWardrobeInteraction, 1);
    }

    public void LogBuyWardrobe(string wardrobeName, string cur)
    {
        // cur is added to the end of the label after a space, for example "Beli Hat Koin".
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Beli " + wardrobeName + " " + cur));
    }

    public void LogBuyWardrobeCoin(string wardrobeName)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Beli " + wardrobeName + " Koin"));
    }


    /// <summary>
    /// An overload with no currency suffix, sent under the same Wardrobe action as the others.
    /// </summary>
    public void LogBuyWardrobe(string wardrobeName)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Beli " + wardrobeName));
    }

    public void LogBuyWardrobeIAP(string wardrobeName)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Beli " + wardrobeName + " Rupiah"));
    }

    public void LogUseWardrobe(string wardrobeName)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Wardrobe")
            .SetEventLabel("Pakai " + wardrobeName));
    }

    // Edisi Spesial Progress
    public void LogFirstUnlockEvent()
    {
        // As with the wardrobe flags, the key is written but never read here.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Event")
            .SetEventLabel("Buka"));

        PlayerPrefs.SetInt(prefFirstUnlockEvent, 1);
    }

    public void LogCompleteCrosswordEvent(string crosswordName)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Event")
            .SetEventLabel("Selesai TTS " + crosswordName));
    }

    // Earning per Edition
    public void LogCompleteEdition(int coin)
    {
        // The first event puts the coin count, passed through RoundToNearestMultiple(20), into the
        // label text so labels group into buckets. The second event sends the exact count as the
        // value. Neither event has a space between "Edisi" and the edition number.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Jumlah koin")
            .SetEventLabel("Edisi" + totalEditionCompleted + " koin"
            + coin.RoundToNearestMultiple(20)));

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Value")
            .SetEventAction("Jumlah koin")
            .SetEventLabel("Edisi" + totalEditionCompleted)
            .SetEventValue(coin));
    }

    // Social Media Analytics
    public void LogOpenLink(string tag)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Socmed")
            .SetEventLabel(tag));
    }

    public void LogOpenLink5Sec(string tag)
    {
        // Only the label suffix tells this apart from LogOpenLink and LogOpenLinkLess5Sec; all
        // three share the Socmed action.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Socmed")
            .SetEventLabel(tag + " 5 detik"));
    }

    public void LogOpenLinkLess5Sec(string tag)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Progress")
            .SetEventAction("Socmed")
            .SetEventLabel(tag + " < 5 detik"));
    }

    // Time Trial
    public void LogTimeTrialLevel(int id, int tier, bool isSpecial)
    {
        // Ids arrive zero-based and are reported one-based, so id 0 becomes "Trial 1".
        id += 1;

        // isSpecial only switches the category; the action and label formats stay the same.
        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " tier")
            .SetEventLabel(tier.ToString()));
    }

    public void LogTimeTrialTier(int id, int tier, int totalPlay, bool isSpecial)
    {
        id += 1;
        // This method adds one to tier, while LogTimeTrialLevel sends tier unchanged under the
        // same "Trial N tier" action.
        tier += 1;

        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " tier")
            .SetEventLabel(tier.ToString())
            .SetEventValue(totalPlay));
    }

    public void LogTimeTrialPlayCount(int id, int totalPlay, int totalPoin, bool isSpecial)
    {
        id += 1;

        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        // totalPlay becomes a four-digit label, and the points go out as the numeric value.
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " playcount")
            .SetEventLabel(string.Format("{0:0000}", totalPlay))
            .SetEventValue(totalPoin));
    }

    public void LogTimeTrialRetention(int id, int totalPlayDay, bool isSpecial)
    {
        id += 1;

        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " retention")
            .SetEventLabel(string.Format("{0:00}", totalPlayDay)));
    }

    public void LogTimeTrialScore(int id, int totalPlay, int score, bool isSpecial)
    {
        id += 1;
        string scoreLabel;

        // Scores above 9 share one bucket. With totalPlay 3, a score of 12 gives "3-9+" and a
        // score of 4 gives "3-4".
        if (score > 9)
        {
            scoreLabel = totalPlay + "-9+";
        }
        else
        {
            scoreLabel = totalPlay + "-" + score;
        }

        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " score")
            .SetEventLabel(scoreLabel));
    }

    public void LogTimeTrialRefresh(int id, string label, bool isSpecial)
    {
        id += 1;

        string eventCat = isSpecial ? "Event Agustus 2018" : "Time Trial";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction("Trial " + id + " refresh")
            .SetEventLabel(label));
    }

    public void LogTimeTrialExtendTimeUsage(int level, string action)
    {
        level += 1;
        string answer;

        // The test runs after the increment, so only an input of -2 or lower takes this branch. An
        // input of -2 gives "spesial-" plus action, while -1 becomes 0 and gives "0-" plus action.
        if (level < 0)
        {
            answer = "spesial-" + action;
        }
        else
        {
            answer = level + "-" + action;
        }

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Time Trial")
            .SetEventAction("Extend Time Usage")
            .SetEventLabel(answer));
    }

    public void LogTimeTrialSkipUsage(int level, string action)
    {
        level += 1;
        string answer;

        // Same level mapping as LogTimeTrialExtendTimeUsage, sent under the Skip Usage action.
        if (level < 0)
        {
            answer = "spesial-" + action;
        }
        else
        {
            answer = level + "-" + action;
        }

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Time Trial")
            .SetEventAction("Skip Usage")
            .SetEventLabel(answer));
    }

    public void LogTimeTrialBoosterRestock(string booster, string method)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Time Trial")
            .SetEventAction("Booster Restock")
            .SetEventLabel(booster + "-" + method));
    }

    public void LogTimeTrialBoosterUserbase(string label)
    {
        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Time Trial")
            .SetEventAction("Booster Userbase")
            .SetEventLabel(label));
    }

    public void LogConvertCurrency(Currency curs)
    {
        int totalConvert;
        // bendera has its own counter; every other Currency value shares the Garuda counter and
        // the "GarudaKeKoin" action.
        if (curs == Currency.bendera)
        {
            totalConvert = PlayerPrefs.GetInt("totalConvertFlag", 0);
        }
        else
        {
            totalConvert = PlayerPrefs.GetInt("totalConvertGaruda", 0);
        }

        // The count is raised and saved before sending, so the first conversion of each kind sends
        // "001".
        totalConvert += 1;

        if (curs == Currency.bendera)
        {
            PlayerPrefs.SetInt("totalConvertFlag", totalConvert);
        }
        else
        {
            PlayerPrefs.SetInt("totalConvertGaruda", totalConvert);
        }

        string eventCat = "Event Agustus 2018";
        string convert = curs == Currency.bendera ? "BenderaKeKoin" : "GarudaKeKoin";

        googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCat)
            .SetEventAction(convert)
            .SetEventLabel(string.Format("{0:000}", totalConvert)));
    }

    /// <summary>
    /// Editor-only check of rounding to a multiple of 20. 31/20 = 1.55 rounds to 2, and 2 × 20
    /// gives 40. AwayFromZero makes an exact half such as 30/20 = 1.5 round up to 2.
    /// </summary>
    [ContextMenu("Round 20")]
    public void RoundTo20()
    {
        int value = 31;
        int round = 20;
        print(((int)System.Math.Round((double)value / round, System.MidpointRounding.AwayFromZero) * round).ToString());
    }
}
