/*
 * Builds every scene of the game in code. Table pairs each build index and scene name with a
 * static builder. Each builder makes a fresh root object, attaches the game's MonoBehaviours, and
 * fills in the child objects, labels, prefabs and inspector values those scripts read. The
 * builders share a small kit of helpers (Obj, Hidden, Label, Panel, Content, Set) and larger
 * composers such as Header, Board, Character, AddWardrobe and AddIap that several scenes reuse.
 * Order of creation matters where a script reaches another during startup. Every dialog has one
 * shape, with its content as child 0. Fields that no builder fills are handed to the Host helpers
 * by name.
 */
using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Utility;

/// <summary>
/// The build's scene table: for each scene its build index, its name and its root objects with
/// the inspector values the game needs. Fields left null here get the host's blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Array position and the first SceneDef argument agree, 0 to 7, so Table[i] describes build
    /// index i. The name is the string that scene changes use, such as Logo's nextScene "Splash"
    /// and the back buttons' "Home" and "SelectLevel".
    /// </summary>
    public static readonly SceneDef[] Table =
    {
        new SceneDef(0, "Logo", Logo),
        new SceneDef(1, "Splash", Splash),
        new SceneDef(2, "Tutorial", Tutorial),
        new SceneDef(3, "Home", Home),
        new SceneDef(4, "SelectLevel", SelectLevel),
        new SceneDef(5, "SelectLevelTimeTrial", SelectLevelTimeTrial),
        new SceneDef(6, "Gameplay", Gameplay),
        new SceneDef(7, "Time Trial", TimeTrial),
    };

    #region SCENES

    static void Logo()
    {
        // The Logo scene holds only one object with a simple splash on it.
        SplashScreenSimple splash = Obj("Logo", Canvas()).AddComponent<SplashScreenSimple>();
        // nextScene must equal a name in Table; "Splash" is the scene at build index 1.
        splash.nextScene = "Splash";
    }

    static void Splash()
    {
        Obj("Splash", Canvas()).AddComponent<SplashScreen>();

        // The persistent object: its scripts call DontDestroyOnLoad and live through every load.
        GameObject global = new GameObject("GlobalObject");

        // GlobalScript carries starting values: app version 1, 10 tutorial coins, one sprite per
        // currency and the time-trial events.
        GlobalScript globalScript = global.AddComponent<GlobalScript>();
        globalScript.appVersion = 1;
        globalScript.coinInitTutor = 10;
        // One blank Sprite per Currency member, named after that member. They come in the order
        // Enum.GetNames returns names, which is ascending underlying value, so array position i
        // pairs with the i-th member in that order.
        globalScript.currencySprites = Enum.GetNames(typeof(Currency)).Select(n => new Sprite { name = n }).ToArray();
        // Events 0, 1 and 2 point at checkpoint packages 0, 2 and 5, and all three get the same
        // reward list from Challenge.
        globalScript.timeTrialEvents = new[] { Challenge(0, 0), Challenge(1, 2), Challenge(2, 5) };

        AnalyticsManager analytics = global.AddComponent<AnalyticsManager>();
        // Ten tutorial labels numbered 00 to 09 in step order, one entry per step from start to
        // finish.
        analytics.tutorialLabels = new[]
        {
            "00 Mulai", "01 Jawab Soal", "02 Tutup Alasan", "03 Buka Huruf", "04 Buka Huruf Video",
            "05 Jawab Soal Kedua", "06 Tutup Alasan Kedua", "07 Jawab Soal Terakhir", "08 Tutup Alasan Terakhir", "09 Selesai"
        };

        // Each voice category gets a one-slot clip array. The arrays exist with length 1, but
        // their single slot is empty.
        SoundEffectsHelper sfx = global.AddComponent<SoundEffectsHelper>();
        sfx.CakHadeh = new AudioClip[1];
        sfx.CakHah = new AudioClip[1];
        sfx.CakHmm = new AudioClip[1];
        sfx.CakMikir = new AudioClip[1];
        sfx.CakYay = new AudioClip[1];
        sfx.CakYeah = new AudioClip[1];

        // SoundGame is assigned through Set because it is reached by reflection, unlike the sfx
        // arrays above, which are assigned as plain public fields.
        SoundManager soundManager = global.AddComponent<SoundManager>();
        Set(soundManager, "SoundGame", new AudioClip[1]);

        // The three ad components are added with their default values and nothing else set.
        global.AddComponent<GoogleMobileAdsScript>();
        global.AddComponent<FacebookAds>();
        global.AddComponent<YouAppiScript>();
    }

    static void Tutorial()
    {
        // Tutorial and Gameplay share the Board composer. The difference here is the tutorial
        // flag, the TutorialManager and the overlay.
        Transform canvas = Canvas();
        // The back button of the tutorial returns to Home.
        Header(canvas, "Home");

        // The same board Gameplay builds, with tutorialMode passed as true; Board returns the
        // CrosswordManager so more children can hang on it.
        CrosswordManager manager = Board(canvas, true);
        // overlay is a plain empty child of the manager's object, created after the manager so it
        // is its last child at this point.
        Obj("overlay", manager.transform);

        TutorialManager tutorial = Obj("TutorialManager", canvas).AddComponent<TutorialManager>();
        // guidePanel sits directly on the canvas, and guideText and guidePointer are its children,
        // so deactivating the panel hides both.
        tutorial.guidePanel = Obj("guidePanel", canvas);
        tutorial.guideText = Label("guideText", tutorial.guidePanel.transform);
        tutorial.guidePointer = Obj("guidePointer", tutorial.guidePanel.transform);
        // Six empty position slots, matching the six guideWords below index for index.
        tutorial.guidePositions = new Transform[6];
        tutorial.guideWords = new[]
        {
            "Ketuk huruf-huruf di bawah untuk menjawab soal",
            "Bagus! Ketuk lanjut untuk menutup penjelasan",
            "Buka satu huruf dengan lontong",
            "Buka huruf gratis dengan menonton video",
            "Sekarang jawab soal ini",
            "Selesaikan soal terakhir"
        };
    }

    static void Home()
    {
        // Home builds the most objects of any scene: shared panels first, then its own dialogs,
        // banners and the category list.
        Transform canvas = Canvas();
        // withBack false makes Header add only the coin counter and return null, so Home has no
        // back button and ignores the result.
        Header(canvas, null, false);

        // Panels and the wardrobe set their Instance in Start, so they come before the scripts
        // whose Start reaches them.
        AddWardrobe(canvas);

        // The time-trial panel is also placed ahead of the scripts that follow, alongside the
        // wardrobe.
        AddTimeTrialPanel(canvas);

        // PackagePanel gets a dialog built by Panel, and its placeholder fields are parented under
        // that dialog's content.
        PackagePanel packagePanel = Obj("PackagePanel", canvas).AddComponent<PackagePanel>();
        packagePanel.packagePanel = Panel("packagePanel", packagePanel.transform);
        Host.PlaceholderParent(packagePanel, Content(packagePanel.packagePanel));
        // giftText sits one level deeper than the other content, inside a giftRow object under the
        // content.
        packagePanel.giftText = Label("giftText", Obj("giftRow", Content(packagePanel.packagePanel)).transform);
        Host.LeaveNull(packagePanel, "package", "packageButton");

        // PackagePanelTimer builds its own second packagePanel rather than sharing PackagePanel's,
        // so each script has a distinct dialog object.
        PackagePanelTimer packagePanelTimer = Obj("PackagePanelTimer", canvas).AddComponent<PackagePanelTimer>();
        packagePanelTimer.packagePanel = Panel("packagePanel", packagePanelTimer.transform);
        packagePanelTimer.infoText = Label("infoText", Content(packagePanelTimer.packagePanel));
        Host.LeaveNull(packagePanelTimer, "package", "packageButton");

        // The exit question is static text on the dialog; no field holds the label.
        ExitPanel exit = Obj("ExitPanel", canvas).AddComponent<ExitPanel>();
        exit.exitPanel = Panel("exitPanel", exit.transform);
        Label("question", Content(exit.exitPanel), "Keluar dari permainan?");

        // The recharge dialog holds the timer and claim labels, while coinObject sits beside the
        // dialog and starts inactive.
        RechargePanel recharge = Obj("RechargePanel", canvas).AddComponent<RechargePanel>();
        recharge.rechargePanel = Panel("rechargePanel", recharge.transform);
        recharge.timerText = Label("timerText", Content(recharge.rechargePanel));
        recharge.claimButtonText = Label("claimButtonText", Content(recharge.rechargePanel));
        recharge.coinObject = Hidden("coinObject", recharge.transform);

        // The bonus coin is a child object with a Button but no Image or label.
        BonusCoinScript bonusCoin = Obj("BonusCoin", canvas).AddComponent<BonusCoinScript>();
        bonusCoin.lontongCoin = Obj("lontongCoin", bonusCoin.transform);
        bonusCoin.lontongCoin.AddComponent<Button>();

        // withPanel true: Home is the only caller that also builds the rewardInfoPanel inside the
        // video-ads warning.
        AddVideoAds(canvas, true);
        AddRewardPanel(canvas);
        AddRatePanel(canvas);
        AddCoinWarning(canvas);
        AddInfoConvert(canvas);
        AddIap(canvas);

        // The setting placeholders go under the settings dialog's content.
        SettingManager setting = Obj("SettingManager", canvas).AddComponent<SettingManager>();
        setting.settingPanel = Panel("settingPanel", setting.transform);
        Host.PlaceholderParent(setting, Content(setting.settingPanel));
        // Titles and checkpoints pair by index and ascend: 0 gives "Pemula", 10 gives "Pelajar",
        // 50 gives "Pintar" and 100 gives "Jenius".
        setting.achievementTitles = new[] { "Pemula", "Pelajar", "Pintar", "Jenius" };
        setting.achievementCheckpoints = new[] { 0, 10, 50, 100 };

        // The debug manager's field is also called settingPanel, but the object it gets is named
        // debugPanel.
        SettingDebugManager debug = Obj("SettingDebugManager", canvas).AddComponent<SettingDebugManager>();
        debug.settingPanel = Panel("debugPanel", debug.transform);
        Host.PlaceholderParent(debug, Content(debug.settingPanel));

        // The banner object holds both the scroll snap and PromoBannerManager, and its pages are
        // added below as its children.
        GameObject banner = Obj("PromoBanner", canvas);
        banner.AddComponent<HorizontalScrollSnap>();
        PromoBannerManager promo = banner.AddComponent<PromoBannerManager>();
        Host.LeaveNull(promo, "hsn");
        // Pages Banner1 to Banner3, each with an Image, a Button and a label reading "Promo 1" to
        // "Promo 3", added in that order.
        for (int i = 1; i <= 3; i++)
        {
            GameObject page = Obj("Banner" + i, banner.transform);
            page.AddComponent<Image>();
            page.AddComponent<Button>();
            Label("text", page.transform, "Promo " + i);
        }
        // The pagination container is placed on the canvas, outside the banner, so it is not one
        // of the banner's children.
        promo.pagination = Obj("Pagination", canvas).transform;
        // The page-dot toggle template comes from Host.Asset and starts switched off.
        GameObject dot = Host.Asset("dot");
        promo.toggle = dot.AddComponent<Toggle>();
        promo.toggle.isOn = false;
        // GetChild(2) is the third child created under the banner, Banner3, because the loop added
        // the pages in order and nothing else was parented there first. It is the only page marked
        // special.
        promo.specialBanners = new System.Collections.Generic.List<PromoBanner>
        {
            new PromoBanner { bannerObject = banner.transform.GetChild(2).gameObject, isSpecial = true }
        };

        // PlayTime pairs a Text and a TimeTracker on one object.
        GameObject playTime = Obj("PlayTime", canvas);
        playTime.AddComponent<Text>();
        playTime.AddComponent<TimeTracker>();

        BonusPulsaPanel pulsa = Obj("BonusPulsaPanel", canvas).AddComponent<BonusPulsaPanel>();
        pulsa.notifPanel = Panel("notifPanel", pulsa.transform);

        // Links carries a ButtonScript with no Button or listener of its own.
        Obj("Links", canvas).AddComponent<ButtonScript>();

        // The ScrollRect on the ScrollView object is the one handed to CategoryManager, whose
        // object is the view's child.
        GameObject scroll = Obj("ScrollView", canvas);
        ScrollRect scrollRect = scroll.AddComponent<ScrollRect>();
        CategoryManager categories = Obj("Categories", scroll.transform).AddComponent<CategoryManager>();
        categories.scrollRect = scrollRect;
        // Two separate CategorySection calls, so categoryObject and eventObject are distinct
        // section objects, each with its own PackageButton.
        categories.categoryObject = CategorySection();
        categories.eventObject = CategorySection();

        // The time-trial entry lives on the canvas, yet CategoryManager holds its lock and notif
        // children.
        GameObject timeTrialEntry = Obj("TimeTrialEntry", canvas);
        timeTrialEntry.AddComponent<Button>();
        Label("title", timeTrialEntry.transform, "Tantangan");
        categories.timeTrialLock = Obj("lock", timeTrialEntry.transform);
        categories.timeTrialNotif = Obj("notif", timeTrialEntry.transform);

        // The challenge notice sets its Instance in Awake, so it may come after the categories.
        ChallengeNotifPanel challengeNotif = Obj("ChallengeNotifPanel", canvas).AddComponent<ChallengeNotifPanel>();
        // The notice dialog's text is a label under the dialog's content.
        challengeNotif.notifPanel = Panel("notifPanel", challengeNotif.transform);
        challengeNotif.notifText = Label("notifText", Content(challengeNotif.notifPanel));
    }

    static void SelectLevel()
    {
        // SelectLevel is the level list. It reuses the shared panels and adds LevelManager with
        // its gift box.
        Transform canvas = Canvas();
        // Back returns to Home.
        Header(canvas, "Home");
        // Unlike Home, here the time-trial panel is added last among the shared composers.
        AddWardrobe(canvas);
        AddRatePanel(canvas);
        AddRewardPanel(canvas);
        AddCoinWarning(canvas);
        AddInfoConvert(canvas);
        AddTimeTrialPanel(canvas);

        // textProgress starts as "0" and is a direct child of the manager.
        LevelManager levels = Obj("LevelManager", canvas).AddComponent<LevelManager>();
        levels.textProgress = Label("textProgress", levels.transform, "0");
        levels.panelLevel = Obj("panelLevel", levels.transform).transform;
        // levelButton holds the button object built by LevelButtonPrefab; panelLevel is the
        // manager's empty container child.
        levels.levelButton = LevelButtonPrefab();
        Host.LeaveNull(levels, "timeTrialButton", "ttButton");

        // The gift object is created inside panelLevel. The same object is stored on LevelManager
        // as panelKado and carries GoldGiftScript.
        GoldGiftScript gift = Obj("panelKado", levels.panelLevel).AddComponent<GoldGiftScript>();
        levels.panelKado = gift.gameObject;
        gift.giftImage = Obj("giftImage", gift.transform).AddComponent<Image>();
        gift.giftImage.gameObject.AddComponent<Button>();
        gift.giftPanel = Obj("giftPanel", gift.transform);
        // giftPanel starts inactive, and giftSpine is its child, so the spine stays hidden until
        // the panel is shown.
        gift.giftPanel.SetActive(false);
        gift.giftSpine = Obj("giftSpine", gift.giftPanel.transform).AddComponent<SkeletonGraphic>();
        gift.giftOpenAnimationName = "buka_kado";
        // Gift open animation "buka_kado" and a default reward value of 50.
        gift.rewardDefaultValue = 50;
        gift.rewardPanel = Panel("rewardPanel", gift.transform);
        gift.infoText = Label("infoText", Content(gift.rewardPanel));
        // One reward entry. Its object is placed under the reward dialog's content with an amount
        // label as child, and it starts inactive.
        gift.rewardObjects = new System.Collections.Generic.List<RewardObject> { new RewardObject() };
        gift.rewardObjects[0].rewardObject = Obj("reward", Content(gift.rewardPanel));
        gift.rewardObjects[0].rewardText = Label("amount", gift.rewardObjects[0].rewardObject.transform);
        gift.rewardObjects[0].rewardObject.SetActive(false);
        // coinObject sits beside the dialogs and starts inactive.
        gift.coinObject = Hidden("coinObject", gift.transform);
    }

    static void SelectLevelTimeTrial()
    {
        // The challenge list builds the largest set of shared panels, including the shop, the
        // refresh dialog and video ads without the reward info panel.
        Transform canvas = Canvas();
        Header(canvas, "Home");
        AddWardrobe(canvas);
        AddRatePanel(canvas);
        AddRewardPanel(canvas);
        AddCoinWarning(canvas);
        AddInfoConvert(canvas);
        AddIap(canvas);
        AddTimeTrialPanel(canvas);
        AddRefreshPanel(canvas);
        AddVideoAds(canvas, false);

        // TimeTrialLevelManager uses the challenge button prefab and two extra areas: panelMerdeka
        // (a plain object) and the convert-coin dialog.
        TimeTrialLevelManager list = Obj("TimeTrialLevelManager", canvas).AddComponent<TimeTrialLevelManager>();
        list.panelLevel = Obj("panelLevel", list.transform).transform;
        list.timeTrialButton = ChallengeButtonPrefab();
        list.panelMerdeka = Obj("panelMerdeka", list.transform);
        list.panelConvertCoin = Panel("panelConvertCoin", list.transform);
        // Named fields are placed under panelMerdeka. The next call names the fields that go under
        // the convert dialog's content instead.
        Host.PlaceholderParent(list, list.panelMerdeka.transform, "panelScroll", "btnConvertBendera", "btnConvertGaruda", "textBendera", "textGaruda");
        Host.PlaceholderParent(list, Content(list.panelConvertCoin), "btnYes", "btnNo", "btnKurang", "iconMerdeka", "iconMerdekaKurang",
                               "convertCoinText", "convertMerdekaText");
        // These field names are passed to Host.LeaveNull and get no object here.
        Host.LeaveNull(list, "timeTrialSpecialButton", "ttButton", "levelButton");

        // RestockHelp gets two dialogs, restockSkip and restockExtend. Each holds a video-ad
        // Button object and a timer label under its content.
        RestockHelp restock = Obj("RestockHelp", canvas).AddComponent<RestockHelp>();
        restock.restockSkip = Panel("restockSkip", restock.transform);
        restock.videoAdButtonSkip = Obj("videoAdButtonSkip", Content(restock.restockSkip));
        restock.videoAdButtonSkip.AddComponent<Button>();
        restock.textHelpSkipTimer = Label("textHelpSkipTimer", Content(restock.restockSkip));
        restock.restockExtend = Panel("restockExtend", restock.transform);
        restock.videoAdButtonExtend = Obj("videoAdButtonExtend", Content(restock.restockExtend));
        restock.videoAdButtonExtend.AddComponent<Button>();
        restock.textHelpExtendTimer = Label("textHelpExtendTimer", Content(restock.restockExtend));
        // A third dialog for the ad warning, with a status label and an ok object but no Button
        // component on it.
        restock.videoAdsWarningPanel = Panel("videoAdsWarningPanel", restock.transform);
        restock.videoAdsStatusText = Label("videoAdsStatusText", Content(restock.videoAdsWarningPanel));
        restock.adsOkButton = Obj("adsOkButton", Content(restock.videoAdsWarningPanel));
        Host.LeaveNull(restock, "restockPanel");
    }

    static void Gameplay()
    {
        Transform canvas = Canvas();
        // Gameplay's back button returns to the level list.
        Header(canvas, "SelectLevel");
        AddWardrobe(canvas);
        AddVideoAds(canvas, false);
        // tutorialMode false; the returned manager is not needed further here.
        Board(canvas, false);
    }

    static void TimeTrial()
    {
        Transform canvas = Canvas();
        AddWardrobe(canvas);
        AddIap(canvas);
        AddRefreshPanel(canvas);
        AddVideoAds(canvas, false);
        // The UI container is made before the manager so that the manager's placeholders have a
        // parent when the manager's fields are set.
        GameObject ui = Obj("TimeTrialUI", canvas);
        // TimeTrialManager sits on its own "Board" object, not built by Board.
        TimeTrialManager manager = Obj("Board", canvas).AddComponent<TimeTrialManager>();
        // Header is built after the manager because its button needs manager.OnClick_Back. A null
        // backScene makes Header add no scene change, so this back button only calls the manager.
        Header(canvas, null).onClick.AddListener(manager.OnClick_Back);
        Host.PlaceholderParent(manager, ui.transform);
        Host.LeaveNull(manager, "mainSpineAnimation", "completeSpineAnimation", "confettiSpineAnimation", "customPanel", "currentQuestion");

        manager.ttsButton = CellPrefab();
        manager.answerButton = AnswerButtonPrefab();
        // Costs: solving takes 8 coins, revealing 3 and skipping 8.
        manager.solveCoinCost = 8;
        manager.revealCost = 3;
        manager.skipCost = 8;
        // checkPointScores and rewardPoints pair by tier: tier 0 needs 2 and shows 5, tier 1 needs
        // 4 and shows 3, tier 2 needs 6 and shows 10. ChallengeButtonPrefab uses the same pairs,
        // and the amounts match Challenge's rewards.
        manager.checkPointScores = new[] { 2, 4, 6 };
        manager.rewardPoints = new[] { 5, 3, 10 };

        manager.scorePanel = Obj("scorePanel", ui.transform);
        manager.scoreText = Label("scoreText", manager.scorePanel.transform);
        // The score bar Image sits inside a scoreBarFrame object under the score panel.
        manager.scoreBar = Obj("scoreBar", Obj("scoreBarFrame", manager.scorePanel.transform).transform).AddComponent<Image>();
        // fillAmount 0 makes the bar start empty.
        manager.scoreBar.fillAmount = 0;
        // RewardTiers fills the five tier arrays on the manager with three entries each, parented
        // under the score panel.
        RewardTiers(manager.scorePanel.transform, out manager.rewardObjects, out manager.rewardImages, out manager.rewardPointTexts,
                    out manager.checkPointScoreTexts, out manager.checkOverlays);

        // Two extend-offer dialogs. Only A gets a fixed offer label.
        manager.extendOfferPanelA = Panel("extendOfferPanelA", ui.transform);
        Label("offer", Content(manager.extendOfferPanelA), "Waktu habis! Tambah 10 detik?");
        manager.extendOfferPanelB = Panel("extendOfferPanelB", ui.transform);

        // Unlike Board's completePanel, this one starts inactive.
        manager.completePanel = Obj("completePanel", ui.transform);
        manager.completePanel.SetActive(false);
        manager.headerText = Label("headerText", manager.completePanel.transform);
        manager.congratsText = Label("congratsText", manager.completePanel.transform);
        manager.hadiahText = Obj("hadiahText", manager.completePanel.transform);
        manager.giftPanel = Obj("giftPanel", manager.completePanel.transform);
        manager.giftPanel.AddComponent<Image>();
        manager.giftSpine = Obj("giftSpine", manager.giftPanel.transform);
        manager.giftSpine.AddComponent<SkeletonGraphic>();
        manager.giftSpine.AddComponent<SolmeLioSpine>().giftOpenAnimationName = "buka_kado";
        // Two coin boxes and two bonus objects with amount labels, paired by index 0 and 1.
        manager.coinBox = new[] { Obj("coinBox 0", manager.giftPanel.transform).transform, Obj("coinBox 1", manager.giftPanel.transform).transform };
        manager.bonusCoinObjects = new GameObject[2];
        manager.bonusCoinTexts = new Text[2];
        for (int i = 0; i < 2; i++)
        {
            manager.bonusCoinObjects[i] = Obj("bonus " + i, manager.completePanel.transform);
            manager.bonusCoinObjects[i].AddComponent<Image>();
            manager.bonusCoinTexts[i] = Label("amount", manager.bonusCoinObjects[i].transform);
        }
        // giftIcon starts hidden, directly under the UI container.
        manager.giftIcon = Hidden("giftIcon", ui.transform);
        manager.giftIcon.AddComponent<Image>();

        // The same warning-dialog shape Board builds: status label and ok object under the
        // content.
        manager.videoAdsWarningPanel = Panel("videoAdsWarningPanel", ui.transform);
        manager.videoAdsStatusText = Label("videoAdsStatusText", Content(manager.videoAdsWarningPanel));
        manager.adsOkButton = Obj("adsOkButton", Content(manager.videoAdsWarningPanel));
    }

    #endregion

    #region PARTS

    static Transform Canvas()
    {
        // Each builder calls this once and hangs its parts on the new root object named "Canvas".
        return new GameObject("Canvas").transform;
    }

    static GameObject Obj(string name, Transform parent)
    {
        // Every object in the scenes is made through this helper, directly or through Hidden,
        // Label and Panel.
        GameObject go = new GameObject(name);
        // worldPositionStays false keeps the new object's local position, rotation and scale
        // relative to the parent rather than the world.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Hidden(string name, Transform parent)
    {
        // Same as Obj, but the object starts inactive, so it stays hidden until code activates it.
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// text is empty when the caller passes none; such labels get their wording at run time.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        // The Text is added to a fresh child object named name, and the component, not the object,
        // is returned.
        label.text = text;
        return label;
    }

    /// <summary>
    /// A dialog as the scripts expect it: an inactive overlay Image whose first child is the
    /// content that slides in.
    /// </summary>
    static GameObject Panel(string name, Transform parent)
    {
        // Dialogs start inactive, and the overlay is black at 80% opacity.
        GameObject panel = Hidden(name, parent);
        panel.AddComponent<Image>().color = new Color(0, 0, 0, 0.8f);
        // The content object is the dialog's first child. Content depends on that, so nothing may
        // be parented to a dialog before this line.
        Obj("content", panel.transform);
        return panel;
    }

    static Transform Content(GameObject panel)
    {
        // Content returns child 0. That is the content only for objects made by Panel, or where
        // the content was added first.
        return panel.transform.GetChild(0);
    }

    static void Set(object target, string field, object value)
    {
        // The flags include non-public members so private inspector fields can be set. GetField
        // searches the runtime type, and private fields declared on a base class are not found
        // this way.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static TimeTrialEvent Challenge(int id, int checkPointPackageId)
    {
        // Every event gets the same three rewards: 5 koin, 3 sirup and 10 koin, the same amounts
        // as rewardPoints {5, 3, 10}.
        return new TimeTrialEvent
        {
            id = id,
            checkPointPackageId = checkPointPackageId,
            rewards = new[] { new TTReward(Currency.koin, 5), new TTReward(Currency.sirup, 3), new TTReward(Currency.koin, 10) }
        };
    }

    /// <summary>
    /// The top bar: the back button that GlobalScript clicks on Escape, and the coin counter.
    /// </summary>
    static Button Header(Transform canvas, string backScene, bool withBack = true)
    {
        // The header and all its children are built under the given canvas. The
        // HorizontalLayoutGroup lays those children out in sibling order.
        GameObject header = Obj("Header", canvas);
        header.AddComponent<HorizontalLayoutGroup>();

        // The coin counter is added to every header, with or without a back button.
        GameObject coin = Obj("Coin", header.transform);
        coin.AddComponent<Text>();
        // The CoinScript is created on the same object that carries the Text.
        Host.LeaveNull(coin.AddComponent<CoinScript>(), "coinText");
        // The null return is why Home, the one caller passing false, never uses the result.
        if (!withBack)
        {
            return null;
        }

        // The back button is created after Coin, so it needs SetAsFirstSibling below to come
        // before it.
        GameObject back = Obj("ButtonBack", header.transform);
        // Moving the button to sibling index 0 puts it ahead of Coin, so the layout places it
        // first.
        back.transform.SetAsFirstSibling();
        Button button = back.AddComponent<Button>();
        ButtonScript script = back.AddComponent<ButtonScript>();
        // A null backScene adds no navigation, leaving the caller to wire its own listener, as
        // TimeTrial does.
        if (backScene != null)
        {
            // The lambda captures backScene and the ButtonScript on the same object, so each
            // header navigates to its own scene.
            button.onClick.AddListener(() => script.GoToScene(backScene));
        }
        return button;
    }

    /// <summary>
    /// The host character: a world-space Spine skeleton, outside the UI panels, whose hat slot
    /// AtlasRegionAttacher fills.
    /// </summary>
    static GameObject Character(string name, Transform parent)
    {
        // Callers either take the SkeletonAnimation added here through GetComponent, or add a
        // SolmeLioSpine to the returned object.
        GameObject character = Obj(name, parent);
        // A world-space SkeletonAnimation, not the SkeletonGraphic used for the gift spines.
        character.AddComponent<SkeletonAnimation>();
        AtlasRegionAttacher attacher = character.AddComponent<AtlasRegionAttacher>();
        Host.LeaveNull(attacher, "skeletonRenderer");
        // One slot pair for the hat slot, set through Set because the field is private. Its
        // attachment name equals hat 0's attachmentName in AddWardrobe.
        Set(attacher, "attachments", new System.Collections.Generic.List<AtlasRegionAttacher.SlotRegionPair>
        {
            new AtlasRegionAttacher.SlotRegionPair { slot = "costume-topi", region = "", attachment = "costume-topi/topi0001" }
        });
        // The object itself is returned, not a component, so each caller picks the component it
        // needs.
        return character;
    }

    static GameObject CellPrefab()
    {
        // Board and TimeTrial each call this, so every manager gets its own cell object with
        // Image, Button, outline and CellScript.
        GameObject cell = Host.Asset("ttsButton");
        cell.AddComponent<Image>();
        cell.AddComponent<Button>();
        cell.AddComponent<NicerOutline>();
        CellScript cellScript = cell.AddComponent<CellScript>();
        Host.LeaveNull(cellScript, "answerBtn", "text");
        // The "Text" label is the cell's only child.
        Label("Text", cell.transform);
        return cell;
    }

    static AnswerBtnScript AnswerButtonPrefab()
    {
        // The answer root holds the script, with a "button" child (Image, Button and a Text label)
        // and a "filler" child that has an Image.
        GameObject root = Host.Asset("answerButton");
        AnswerBtnScript answer = root.AddComponent<AnswerBtnScript>();
        answer.button = Obj("button", root.transform);
        answer.button.AddComponent<Image>();
        answer.button.AddComponent<Button>();
        // The answer text is a child of the button object, not of the root.
        Label("Text", answer.button.transform);
        answer.filler = Obj("filler", root.transform);
        answer.filler.AddComponent<Image>();
        return answer;
    }

    /// <summary>
    /// The crossword board of Tutorial and Gameplay with its panels.
    /// </summary>
    static CrosswordManager Board(Transform canvas, bool tutorialMode)
    {
        // ui collects the board's dialogs and labels, while the grid with its ScrollRect is a
        // separate object on the canvas.
        GameObject ui = Obj("CrosswordUI", canvas);
        GameObject grid = Obj("Grid", canvas);
        ScrollRect scrollRect = grid.AddComponent<ScrollRect>();
        CrosswordManager manager = Obj("CrosswordManager", scrollRect.viewport).AddComponent<CrosswordManager>();
        manager.scrollRect = scrollRect;
        // The flag is the only difference between the tutorial board and the gameplay board made
        // here.
        manager.tutorialMode = tutorialMode;
        Host.PlaceholderParent(manager, ui.transform);
        Host.LeaveNull(manager, "sansakSpineAnimation", "nyerahSpineAnimation", "tutorialCrossword");

        // Each board builds fresh cell and answer-button objects rather than sharing them between
        // scenes.
        manager.ttsButton = CellPrefab();
        manager.answerButton = AnswerButtonPrefab();
        manager.questionText = Label("questionText", ui.transform);
        manager.answerPanel = Obj("answerPanel", ui.transform).transform;
        // The answer panel's GridLayoutGroup lays out whatever children are added under it.
        manager.answerPanel.gameObject.AddComponent<GridLayoutGroup>();

        // The help dialog is a plain active object, not built by Panel. It holds a row with
        // helpText, a pay-coin button with a cost label, and a video-ad button.
        manager.helpConfirmPanel = Obj("helpConfirmPanel", ui.transform);
        GameObject helpRow = Obj("helpRow", manager.helpConfirmPanel.transform);
        helpRow.AddComponent<HorizontalLayoutGroup>();
        manager.helpText = Label("helpText", helpRow.transform);
        manager.payCoinButton = Obj("payCoinButton", manager.helpConfirmPanel.transform);
        manager.payCoinButton.AddComponent<Button>();
        manager.helpCoinText = Label("helpCoinText", manager.payCoinButton.transform);
        manager.videoAdButton = Obj("videoAdButton", manager.helpConfirmPanel.transform);
        manager.videoAdButton.AddComponent<Button>();

        // reasonPanel is built by hand instead of by Panel: it stays active and its Image is fully
        // transparent.
        manager.reasonPanel = Obj("reasonPanel", ui.transform);
        manager.reasonPanel.AddComponent<Image>().color = new Color(0, 0, 0, 0);
        Transform reason = Obj("content", manager.reasonPanel.transform).transform;
        // The reason content starts 1280 units below its parent in local space. reasonText and the
        // alasan character hang on it, while reasonText2 sits directly on ui.
        reason.localPosition = new Vector3(0, -1280, 0);
        manager.reasonText = Label("reasonText", reason);
        manager.reasonText2 = Label("reasonText2", ui.transform);

        // The solve-answer and warning dialogs use the Panel shape, so each starts hidden with its
        // labels under the content.
        manager.solveAnswerPanel = Panel("solveAnswerPanel", ui.transform);
        manager.answer = Label("answer", Content(manager.solveAnswerPanel));

        manager.videoAdsWarningPanel = Panel("videoAdsWarningPanel", ui.transform);
        manager.videoAdsStatusText = Label("videoAdsStatusText", Content(manager.videoAdsWarningPanel));
        manager.adsOkButton = Obj("adsOkButton", Content(manager.videoAdsWarningPanel));
        // The loading panel is only a hidden empty object, with no overlay or content child.
        manager.videoAdsLoadingPanel = Hidden("videoAdsLoadingPanel", ui.transform);
        // Each coin warning and tutorial warning gets a fixed warning label.
        manager.coinWarningPanel = Panel("coinWarningPanel", ui.transform);
        Label("warning", Content(manager.coinWarningPanel), "Lontong tidak cukup!");
        manager.tutorialWarningPanel = Panel("tutorialWarningPanel", ui.transform);
        Label("warning", Content(manager.tutorialWarningPanel), "Selesaikan tutorial dulu ya!");

        // completePanel starts active here, unlike TimeTrial's. It holds the gift, the bonus coin,
        // the next button and two characters.
        manager.completePanel = Obj("completePanel", ui.transform);
        manager.giftPanel = Obj("giftPanel", manager.completePanel.transform);
        manager.giftPanel.AddComponent<Image>();
        GameObject giftSpine = Obj("giftSpine", manager.giftPanel.transform);
        giftSpine.AddComponent<SkeletonGraphic>();
        giftSpine.AddComponent<SolmeLioSpine>().giftOpenAnimationName = "buka_kado";
        manager.coinBox = Obj("coinBox", manager.giftPanel.transform).transform;
        manager.bonusCoinObject = Obj("bonusCoinObject", manager.completePanel.transform);
        manager.bonusCoinText = Label("bonusCoinText", manager.bonusCoinObject.transform);
        // The next button has a ButtonScript but no listener is wired to it here.
        GameObject next = Obj("ButtonNext", manager.completePanel.transform);
        next.AddComponent<Button>();
        next.AddComponent<ButtonScript>();
        // Each Character call makes its own skeleton, and the returned SolmeLioSpine is added on
        // top of it.
        manager.completeSpineAnimation = Character("completeSpineAnimation", manager.completePanel.transform).AddComponent<SolmeLioSpine>();
        manager.confettiSpineAnimation = Character("confettiSpineAnimation", manager.completePanel.transform).AddComponent<SolmeLioSpine>();

        // The main character hangs on ui. The alasan character hangs on the reason content, so it
        // moves with that content.
        manager.mainSpineAnimation = Character("mainSpineAnimation", ui.transform).AddComponent<SolmeLioSpine>();
        manager.alasanSpineAnimation = Character("alasanSpineAnimation", reason).AddComponent<SolmeLioSpine>();

        // coinEffectIcon and bonusCoinSoal start hidden; bonusCoinSoal is clickable through its
        // Button.
        manager.coinEffectIcon = Hidden("coinEffectIcon", ui.transform);
        manager.bonusCoinSoal = Hidden("bonusCoinSoal", ui.transform);
        manager.bonusCoinSoal.AddComponent<Image>();
        manager.bonusCoinSoal.AddComponent<Button>();
        manager.bonusCoinPanel = Obj("bonusCoinPanel", ui.transform).transform;
        // A pool of four hidden bonus-coin objects, "bonusCoinPool 0" to "3", all under
        // bonusCoinPanel.
        manager.bonusCoinPool = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            manager.bonusCoinPool[i] = Hidden("bonusCoinPool " + i, manager.bonusCoinPanel);
        }

        // darkGrayColor is 40% gray, and the font color is black.
        manager.darkGrayColor = new Color(0.4f, 0.4f, 0.4f);
        manager.fontColor = Color.black;
        return manager;
    }

    static PackageManager CategorySection()
    {
        // Each call builds a whole new section from a fresh Host.Asset object. This is why Home's
        // two calls give two independent sections.
        GameObject section = Host.Asset("CategorySection");
        PackageManager packages = section.AddComponent<PackageManager>();
        packages.textTitle = Label("textTitle", section.transform);
        packages.textTimer = Label("textTimer", section.transform);
        packages.panelPackage = Obj("panelPackage", section.transform).transform;
        // The dummy is a separate asset object with nothing added to it here.
        packages.packageButtonDummy = Host.Asset("packageButtonDummy");

        // The package button is its own asset object, not a child of the section. The section
        // reaches it only through packageButton.
        GameObject button = Host.Asset("PackageButton");
        button.AddComponent<Image>();
        PackageButton packageButton = button.AddComponent<PackageButton>();
        // The button field holds the Button added to the same root object.
        packageButton.button = button.AddComponent<Button>();
        packageButton.textTitle = Label("textTitle", button.transform);
        packageButton.textProgress = Label("textProgress", button.transform);
        packageButton.lockIcon = Obj("lockIcon", button.transform);
        packageButton.lockIcon.AddComponent<Image>();
        packageButton.textGift = Label("textGift", packageButton.lockIcon.transform);
        // lockIcon starts visible, while lockIcon2, solvedIcon and playIcon start hidden.
        packageButton.lockIcon2 = Hidden("lockIcon2", button.transform);
        packageButton.solvedIcon = Hidden("solvedIcon", button.transform);
        packageButton.playIcon = Hidden("playIcon", button.transform);
        packageButton.outerRing = Obj("outerRing", button.transform).AddComponent<Image>();
        // The outer ring starts empty.
        packageButton.outerRing.fillAmount = 0;
        // Four blank sprites, only named, stand for the open, locked and two gift looks.
        packageButton.buttonOpen = new Sprite { name = "open" };
        packageButton.buttonLock = new Sprite { name = "locked" };
        packageButton.giftGrey = new Sprite { name = "gift grey" };
        packageButton.giftColor = new Sprite { name = "gift color" };
        Host.LeaveNull(packageButton, "package");
        packages.packageButton = packageButton;
        return packages;
    }

    static LevelButton LevelButtonPrefab()
    {
        GameObject root = Host.Asset("LevelButton");
        // Everything is built on and under one root asset: the LevelButton, its own Button, two
        // labels, three image objects and a progress bar.
        LevelButton level = root.AddComponent<LevelButton>();
        level.thisButton = root.AddComponent<Button>();
        level.textTitle = Label("textTitle", root.transform);
        level.textProgress = Label("textProgress", root.transform);
        level.lockImage = Obj("lockImage", root.transform);
        // The check starts hidden, while the lock and play objects start active.
        level.checkImage = Hidden("checkImage", root.transform);
        level.playImage = Obj("playImage", root.transform);
        level.progressBar = Obj("progressBar", root.transform).AddComponent<Image>();
        return level;
    }

    static TimeTrialButton ChallengeButtonPrefab()
    {
        // The Button goes on the root before TimeTrialButton, and no field here holds it.
        GameObject root = Host.Asset("ChallengeButton");
        root.AddComponent<Button>();
        TimeTrialButton challenge = root.AddComponent<TimeTrialButton>();
        challenge.textTitle = Label("textTitle", root.transform);
        challenge.lockImage = Obj("lockImage", root.transform);
        challenge.playImage = Obj("playImage", root.transform);
        challenge.progressPanel = Obj("progressPanel", root.transform);
        challenge.textScore = Label("textScore", challenge.progressPanel.transform);
        challenge.scoreBar = Obj("scoreBar", Obj("scoreBarFrame", challenge.progressPanel.transform).transform).AddComponent<Image>();
        // The timer panel starts hidden, with textTimer inside it.
        challenge.timerPanel = Hidden("timerPanel", root.transform);
        challenge.textTimer = Label("textTimer", challenge.timerPanel.transform);
        // The same score and reward pairs as TimeTrialManager.
        challenge.checkPointScores = new[] { 2, 4, 6 };
        challenge.rewardPoints = new[] { 5, 3, 10 };
        RewardTiers(challenge.progressPanel.transform, out challenge.rewardObjects, out challenge.rewardImages,
                    out challenge.rewardPointTexts, out challenge.checkPointScoreTexts, out challenge.checkOverlays);
        // RewardTiers leaves three images, and Append adds a fourth, standalone rewardImage under
        // progressPanel. It has no matching object, text or check entry, so rewardImages has
        // length 4 while the other tier arrays have length 3.
        challenge.rewardImages = challenge.rewardImages.Append(Obj("rewardImage", challenge.progressPanel.transform).AddComponent<Image>()).ToArray();
        Host.LeaveNull(challenge, "doubleSyrupSticker", "checkImage");
        return challenge;
    }

    /// <summary>
    /// The three reward tiers on a challenge's score bar: icon, amount, checkpoint and claimed mark.
    /// </summary>
    static void RewardTiers(Transform bar, out GameObject[] objects, out Image[] images, out Text[] points, out Text[] scores,
                            out GameObject[] checks)
    {
        // All five arrays have length 3, and index i across them belongs to the object named
        // "reward i".
        objects = new GameObject[3];
        images = new Image[3];
        points = new Text[3];
        scores = new Text[3];
        checks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each tier object is a direct child of the bar, holding an Image, two labels and the
            // hidden check.
            objects[i] = Obj("reward " + i, bar);
            images[i] = objects[i].AddComponent<Image>();
            points[i] = Label("rewardPoint", objects[i].transform);
            scores[i] = Label("checkPointScore", objects[i].transform);
            // The claimed mark starts inactive.
            checks[i] = Hidden("check", objects[i].transform);
        }
    }

    static void AddVideoAds(Transform canvas, bool withPanel)
    {
        // The video button sits on the canvas and owns both VideoAdsScript and its warning dialog
        // as a child.
        GameObject button = Obj("ButtonVideo", canvas);
        button.AddComponent<Button>();
        VideoAdsScript videoAds = button.AddComponent<VideoAdsScript>();
        videoAds.videoAdsWarningPanel = Panel("videoAdsWarningPanel", button.transform);
        Host.PlaceholderParent(videoAds, Content(videoAds.videoAdsWarningPanel));
        // Only Home passes true; the other scenes get the warning dialog without the reward info.
        if (withPanel)
        {
            videoAds.rewardInfoPanel = Obj("rewardInfoPanel", Content(videoAds.videoAdsWarningPanel));
            Label("info", videoAds.rewardInfoPanel.transform, "Kamu dapat 50 lontong!");
        }
    }

    static void AddRewardPanel(Transform canvas)
    {
        // Five dialogs, one per RewardType value 0 to 4, stored at the same index.
        RewardPanel reward = Obj("RewardPanel", canvas).AddComponent<RewardPanel>();
        reward.rewardPanel = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // The cast turns the index into the enum member's name for the object name, or into
            // the number if no member has that value.
            reward.rewardPanel[i] = Panel("rewardPanel " + (RewardPanel.RewardType)i, reward.transform);
        }
        // The beta dialog gets a fixed title, and the lebaran dialog holds both the reward text
        // and the coin text.
        Label("title", Content(reward.rewardPanel[(int)RewardPanel.RewardType.beta]), "Terima kasih sudah ikut beta! Terima 30 lontong");
        reward.rewardText = Label("rewardText", Content(reward.rewardPanel[(int)RewardPanel.RewardType.lebaran]));
        reward.rewardCoinText = Label("rewardCoinText", Content(reward.rewardPanel[(int)RewardPanel.RewardType.lebaran]));
        // One coin amount per dialog, indexed the same way as rewardPanel.
        reward.coinReward = new[] { 30, 20, 50, 50, 50 };
        reward.coinObject = Hidden("coinObject", reward.transform);
        // GetComponent finds the SkeletonAnimation that Character added to the new object.
        reward.solmeLioSpineAnimation = Character("solmeLio", reward.transform).GetComponent<SkeletonAnimation>();
    }

    static void AddRatePanel(Transform canvas)
    {
        // The rate dialog gets a fixed question label and a character beside it, outside the
        // dialog.
        RatePanel rate = Obj("RatePanel", canvas).AddComponent<RatePanel>();
        rate.ratePanel = Panel("ratePanel", rate.transform);
        Label("question", Content(rate.ratePanel), "Suka TTS ini? Beri kami bintang 5!");
        rate.solmeLioSpineAnimation = Character("solmeLio", rate.transform).GetComponent<SkeletonAnimation>();
        // The placeholders go under the content after the question label, so that label stays the
        // content's first child.
        Host.PlaceholderParent(rate, Content(rate.ratePanel));
    }

    static void AddTimeTrialPanel(Transform canvas)
    {
        // The time-trial panel's only filled field beyond the dialog is infoText under its
        // content.
        TimeTrialPanel timeTrialPanel = Obj("TimeTrialPanel", canvas).AddComponent<TimeTrialPanel>();
        timeTrialPanel.timeTrialPanel = Panel("timeTrialPanel", timeTrialPanel.transform);
        timeTrialPanel.infoText = Label("infoText", Content(timeTrialPanel.timeTrialPanel));
    }

    static void AddCoinWarning(Transform canvas)
    {
        // A fixed warning label, the same wording Board puts on its own coin warning.
        CoinWarningPanel warning = Obj("CoinWarningPanel", canvas).AddComponent<CoinWarningPanel>();
        warning.warningPanel = Panel("warningPanel", warning.transform);
        Label("warning", Content(warning.warningPanel), "Lontong tidak cukup!");
    }

    static void AddInfoConvert(Transform canvas)
    {
        // Only the dialog is set; all other fields go under its content as placeholders.
        InfoConvertPanel convert = Obj("InfoConvertPanel", canvas).AddComponent<InfoConvertPanel>();
        convert.convertPanel = Panel("convertPanel", convert.transform);
        Host.PlaceholderParent(convert, Content(convert.convertPanel));
    }

    static void AddRefreshPanel(Transform canvas)
    {
        // The refresh dialog holds message, cost, pay and video objects. Only the video object
        // gets a Button.
        RefreshTimeTrialPanel refresh = Obj("RefreshTimeTrialPanel", canvas).AddComponent<RefreshTimeTrialPanel>();
        refresh.refreshPanel = Panel("refreshPanel", refresh.transform);
        // The message label is nested one level deeper, inside a "message" object under the
        // content.
        refresh.refreshMessageText = Label("refreshMessageText", Obj("message", Content(refresh.refreshPanel)).transform);
        refresh.refreshCostText = Label("refreshCostText", Content(refresh.refreshPanel));
        refresh.payCoinBtn = Obj("payCoinBtn", Content(refresh.refreshPanel));
        refresh.videoAdButton = Obj("videoAdButton", Content(refresh.refreshPanel));
        refresh.videoAdButton.AddComponent<Button>();
        // A second, separate dialog for the ad warning, built beside the refresh dialog.
        refresh.videoAdsWarningPanel = Panel("videoAdsWarningPanel", refresh.transform);
        refresh.videoAdsStatusText = Label("videoAdsStatusText", Content(refresh.videoAdsWarningPanel));
        refresh.adsOkButton = Obj("adsOkButton", Content(refresh.videoAdsWarningPanel));
    }

    /// <summary>
    /// The shop. Each pack's IAPButton hands a paid purchase to OnPurchaseSuccess and LogAnalytics.
    /// </summary>
    static void AddIap(Transform canvas)
    {
        // The shop dialog's content holds all product buttons, which are added below in order
        // after the placeholders.
        IapManager iap = Obj("IapManager", canvas).AddComponent<IapManager>();
        iap.iapPanel = Panel("iapPanel", iap.transform);
        Transform content = Content(iap.iapPanel);
        Host.PlaceholderParent(iap, content);
        // bottomAd sits on the canvas, outside the shop dialog.
        iap.bottomAd = Obj("BottomAd", canvas);

        iap.lontongTexts = new GameObject[3];
        iap.bonusLontongTexts = new GameObject[3];
        // Three packs: ids "lontong60", "lontong150" and "lontong400", each crediting its own
        // amount.
        int[] coins = { 60, 150, 400 };
        for (int i = 0; i < coins.Length; i++)
        {
            IAPButton pack = Product(iap, content, "lontong" + coins[i], coins[i]);
            // The plain text shows the amount, such as "60 lontong".
            iap.lontongTexts[i] = Label("lontongText", pack.transform, coins[i] + " lontong").gameObject;
            // The bonus text doubles it: 60 becomes "120 lontong", 150 becomes "300 lontong", 400
            // becomes "800 lontong".
            iap.bonusLontongTexts[i] = Label("bonusLontongText", pack.transform, coins[i] * 2 + " lontong").gameObject;
        }

        // The promo product credits 200 and also gets a Button and a promo label.
        IAPButton promo = Product(iap, content, "lontongx2.v2", 200);
        iap.promoItem = promo.gameObject.AddComponent<Button>();
        iap.promoText = Label("promoText", promo.transform);

        // coin 0 means Product adds no OnPurchaseSuccess listener, so a purchase of this product
        // only triggers LogAnalytics.
        IAPButton removeAds = Product(iap, content, "removeads", 0);
        iap.removeAdsItem = removeAds.gameObject.AddComponent<Button>();
        iap.removeAdsPanel = Obj("removeAdsPanel", removeAds.transform).AddComponent<Image>();
        iap.removeAdsText = Label("removeAdsText", removeAds.transform, "Hapus Iklan");
    }

    static IAPButton Product(IapManager iap, Transform parent, string productId, int coin)
    {
        // The button object is named after its product id, so each product appears as its own
        // child of the shop content.
        IAPButton button = Obj(productId, parent).AddComponent<IAPButton>();
        button.productId = productId;
        // Only a positive amount adds a crediting listener.
        if (coin > 0)
        {
            // The lambda captures this call's coin, so each button credits its own amount.
            // Listeners run in the order added: credit first, then analytics.
            button.onPurchaseComplete.AddListener(product => iap.OnPurchaseSuccess(coin));
        }
        // Every product, including those crediting nothing, is logged with its own button.
        button.onPurchaseComplete.AddListener(product => iap.LogAnalytics(button));
        // A failed purchase only logs the product id and the reason, and changes no state.
        button.onPurchaseFailed.AddListener((product, reason) => Debug.Log("purchase failed: " + productId + " " + reason));
        return button;
    }

    /// <summary>
    /// The wardrobe: three outfits and three hats, the first of each owned.
    /// </summary>
    static void AddWardrobe(Transform canvas)
    {
        // Each scene that calls this gets its own wardrobe manager, dialog and character.
        WardrobeManager wardrobe = Obj("WardrobeManager", canvas).AddComponent<WardrobeManager>();
        wardrobe.wardrobePanel = Panel("wardrobePanel", wardrobe.transform);
        Transform content = Content(wardrobe.wardrobePanel);
        // The first placeholder call covers the whole content. The calls below name the fields
        // that belong under each tab's list or info panel instead.
        Host.PlaceholderParent(wardrobe, content);

        // Each tab's list and info panel, with the parts that the inspector groups under them.
        wardrobe.scrollJas = Obj("scrollJas", content);
        // Both tab lists get a ScrollRect, and the info panels are plain objects.
        wardrobe.scrollJas.AddComponent<ScrollRect>();
        wardrobe.scrollTopi = Obj("scrollTopi", content);
        wardrobe.scrollTopi.AddComponent<ScrollRect>();
        wardrobe.PanelInfoJas = Obj("PanelInfoJas", content);
        wardrobe.PanelInfoTopi = Obj("PanelInfoTopi", content);
        // Button fields go under their tab's list; buy, claim, use and info fields go under the
        // matching info panel.
        Host.PlaceholderParent(wardrobe, wardrobe.scrollJas.transform, "wardrobeButtons");
        Host.PlaceholderParent(wardrobe, wardrobe.scrollTopi.transform, "hatButtons");
        Host.PlaceholderParent(wardrobe, wardrobe.PanelInfoJas.transform, "buyCoinBtn", "buyBedugBtn", "buyKetupatBtn", "buyBenderaBtn",
                               "claimBtn", "useBtn", "bedugInfo", "ketupatInfo", "wardrobeNameText", "eventText");
        Host.PlaceholderParent(wardrobe, wardrobe.PanelInfoTopi.transform, "buyHatSyrupBtn", "buyHatDonatBtn", "buyHatGarudaBtn",
                               "buyHatMicBtn", "buyHatTanganBtn", "claimHatBtn", "useHatBtn", "effectInfo", "conditionInfo", "syrupInfo",
                               "donatInfo", "panelEfekTitle", "panelEfekKoin", "panelEfekSirup", "separator", "hatNameText", "conditionText");
        // The special outfit uses its own IAP product. A completed purchase calls BuyWardrobeIAP
        // and credits no coins.
        wardrobe.buyIapBtn = Obj("buyIapBtn", wardrobe.PanelInfoJas.transform).AddComponent<IAPButton>();
        wardrobe.buyIapBtn.productId = "wardrobe.special";
        wardrobe.buyIapBtn.onPurchaseComplete.AddListener(product => wardrobe.BuyWardrobeIAP());
        // GetComponent finds the SkeletonAnimation that Character added.
        wardrobe.solmeLioSpineAnimation = Character("solmeLio", wardrobe.transform).GetComponent<SkeletonAnimation>();
        // The selected highlight is an orange-yellow (1, 0.75, 0), and the unselected color is
        // white.
        wardrobe.selectedColor = new Color(1f, 0.75f, 0f);
        wardrobe.unselectedColor = Color.white;

        // Three outfits: the first is owned, the others cost 50 and 120 coins.
        wardrobe.wardrobes = new[]
        {
            new Wardrobe { name = "Kemeja Putih", skinName = "kemeja_putih", isOwned = true },
            new Wardrobe { name = "Jas Hitam", skinName = "jas_hitam", priceCoin = 50 },
            new Wardrobe { name = "Batik", skinName = "batik", priceCoin = 120 }
        };
        // cakSkins follows the outfits' order: kemeja_putih, jas_hitam, batik.
        wardrobe.cakSkins = wardrobe.wardrobes.Select(w => w.skinName).ToArray();
        // Three empty button slots, one per outfit.
        wardrobe.wardrobeButtons = new GameObject[3];

        // Hat ids equal their array positions 0 to 2. Hat 0 is owned and uses the attachment
        // Character sets by default. Hats 1 and 2 cost 3 and 6 sirup, with conditionId 0 and 1 and
        // one effect each.
        wardrobe.hats = new[]
        {
            new Hat { id = 0, name = "Tanpa Topi", attachmentName = "costume-topi/topi0001", isOwned = true },
            new Hat
            {
                id = 1, name = "Topi Koki", attachmentName = "costume-topi/topi0002", priceSirup = 3, conditionId = 0,
                effects = new[] { new HatEffect { currency = Currency.koin, tier = 3, value = 2, max = 10 } }
            },
            new Hat
            {
                id = 2, name = "Topi Emas", attachmentName = "costume-topi/topi0003", priceSirup = 6, conditionId = 1,
                effects = new[] { new HatEffect { currency = Currency.sirup, tier = 0, value = 1 } }
            }
        };
        // Three empty button slots, one per hat.
        wardrobe.hatButtons = new GameObject[3];
    }

    #endregion
}
