/*
 * Builds the category selection screen from GlobalScript's category list. Start copies the event
 * end time and event id from GlobalScript, unlocks the time-trial menu when the first package of
 * the first category is complete, then calls GenerateContent. GenerateContent gives every package
 * a gift threshold, collects event packages into GlobalScript.eventPackages, counts completed
 * editions and event crosswords, and instantiates one PackageManager section per category plus an
 * event section placed first. Update counts eventTimer down each frame and writes it to
 * eventTimerText, which only GenerateContent's event section assigns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CategoryManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; any later instance leaves it pointing at the first one.
    /// </summary>
    public static CategoryManager Instance;
    public string filePath = "crosswords/categoryAll";
    public PackageManager categoryObject;
    public PackageManager eventObject;
    public ScrollRect scrollRect;
    public float scrollPos;
    public GameObject comingSoon;


    public UDateTime eventEndTime;
    public UDateTime timeTrial2StartTime;
    /// <summary>
    /// Seconds left until eventEndTime, set in GenerateContent and decremented in Update.
    /// </summary>
    public float eventTimer;

    Text eventTitleText;
    Text eventTimerText;

    public int eventId;

    public bool isTimeTrialMenuOpen;
    public GameObject timeTrialLock;
    public GameObject timeTrialNotif;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        comingSoon.SetActive(false);

        GlobalScript.Instance.CheckGiftPoint();
        timeTrial2StartTime = GlobalScript.Instance.timeTrial2StartTime;
        eventEndTime = GlobalScript.Instance.eventEndTime;
        eventId = GlobalScript.Instance.eventId;

        // Expects categories[0] to hold at least one package; the menu unlocks only when that
        // package's progress is exactly 100.
        isTimeTrialMenuOpen = GlobalScript.Instance.categories[0].package[0].progress == 100;
        timeTrialLock.SetActive(!isTimeTrialMenuOpen);
        // The badge shows only when the menu is unlocked and today's time-trial gift has not been
        // claimed.
        timeTrialNotif.SetActive(isTimeTrialMenuOpen && !GlobalScript.Instance.timeTrialDailyGiftClaimed);
        

        GenerateContent(GlobalScript.Instance.categories);
    }

    // Update is called once per frame
    void Update()
    {
        if (GlobalScript.Instance.eventAvailable)
        {
            // Subtracting only while enough time remains keeps the timer from going negative: with
            // 0.01 left and deltaTime 0.016 it is set to 0 and the event is marked over, after
            // which this block stops running.
            if(eventTimer >= Time.deltaTime)
            {
                eventTimer -= Time.deltaTime;
            }
            else
            {
                eventTimer = 0;
                GlobalScript.Instance.eventAvailable = false;
            }
            eventTimerText.text = "Berakhir dalam " + Extensions.FormatTimeDH(eventTimer);
        }
	}

    public void GenerateContent(List<Category> categories)
    {
        int i = 0;
        int totalPackage = 0;

        // The event counts as active only if its end time is still ahead and eventId is nonzero.
        GlobalScript.Instance.eventAvailable = eventEndTime.dateTime > DateTime.Now && eventId != 0;
        GlobalScript.Instance.eventId = eventId;

        var dateDiff = eventEndTime.dateTime - DateTime.Now;
        // Negative once the end time has passed, but Update reads it only while the event is
        // active.
        eventTimer = (float)dateDiff.TotalSeconds;

        // These totals are rebuilt from scratch on each call, so they are reset first to avoid
        // counting packages twice.
        AnalyticsManager.Instance.totalEditionCompleted = 0;

        GlobalScript.Instance.eventCrosswordCompleted = 0;
        GlobalScript.Instance.eventTotalCrossword = 0;

        GlobalScript.Instance.eventPackages.Clear();

        int iEvent = 0;
        int categoryProgress = 0;
        foreach (var category in categories)
        {
            int packageIndex = 0;
            int newPackage = 0;
            foreach (var package in category.package)
            {
                package.package_title = packageIndex.ToString();
                packageIndex++;

                // iEvent counts event packages in the order they appear across all categories and
                // indexes eventGiftOpen and eventPackageStartTime, so those need one entry per
                // event package while the event is active.
                if (package.package_id.In(GlobalScript.Instance.eventPackageId))
                {
                    if (GlobalScript.Instance.eventAvailable)
                    {
                        package.giftOpen = GlobalScript.Instance.eventGiftOpen[iEvent];

                        if(iEvent == -1)
                        {
                            package.isOpen = GlobalScript.Instance.giftCurrent >= package.giftOpen;
                        }
                        else
                        {
                            package.isOpen = GlobalScript.Instance.giftCurrent >= package.giftOpen && DateTime.Now >= GlobalScript.Instance.eventPackageStartTime[iEvent];
                        }

                        // Only event packages add to categoryProgress, which feeds eventProgress
                        // below.
                        categoryProgress += package.progress;
                        GlobalScript.Instance.eventPackages.Add(package);
                    }
                    else
                    {
                        // With no active event, event packages are listed as ordinary packages
                        // with threshold 110 plus 3 per earlier event package, e.g. iEvent 2 gives
                        // 116.
                        totalPackage++;
                        newPackage++;
                        package.giftOpen = 110 + iEvent*3;
                    }

                    // Event crosswords are counted whether or not the event is active; one is
                    // complete when its solved question count equals its total.
                    foreach (var crossword in package.crossword)
                    {
                        if (crossword.solvedQuestion(false) == crossword.totalQuestion(false))
                        {
                            GlobalScript.Instance.eventCrosswordCompleted++;
                        }
                        GlobalScript.Instance.eventTotalCrossword++;
                    }
                    iEvent++;
                }
                else
                {
                    totalPackage++;
                    newPackage++;
                    package.giftOpen = (totalPackage - GlobalScript.Instance.initialPackage) * GlobalScript.Instance.giftPackage;
                }

                // Every package at 100, event or not, raises the total, which is saved to
                // PlayerPrefs after each increment.
                if (package.progress == 100)
                {
                    AnalyticsManager.Instance.totalEditionCompleted++;
                    PlayerPrefs.SetInt(AnalyticsManager.Instance.prefTotalEditionCompleted, AnalyticsManager.Instance.totalEditionCompleted);
                }
            }

            // Halving assumes two event packages at 100 each, so 200 maps to 100. categoryProgress
            // adds up over the categories, so the last category's value holds every event package.
            GlobalScript.Instance.eventProgress = categoryProgress / 2f;
            // Only ever sets eventCleared to true; nothing here resets it.
            if (GlobalScript.Instance.eventProgress == 100)
            {
                GlobalScript.Instance.eventCleared = true;
            }

            // A category whose packages were all taken by the active event gets no section, but i
            // still advances so section ids match category indexes.
            if (newPackage > 0)
            {
                PackageManager categorySection = Instantiate(categoryObject, transform, false);
                categorySection.textTitle.text = category.category_title;
                categorySection.id = i;
                categorySection.GenerateContent(category.package,i);
            }

            i++;
        }

        if (GlobalScript.Instance.eventAvailable)
        {
            // The event section goes first among the children, takes the id after the last
            // category, and supplies the title and timer texts Update uses.
            PackageManager eventSection = Instantiate(eventObject, transform, false);
            eventSection.gameObject.SetActive(true);
            eventSection.transform.SetAsFirstSibling();
            eventSection.textTitle.text = "Hidangan Spesial";
            eventTitleText = eventSection.textTitle;
            eventTimerText = eventSection.textTimer;
            eventSection.id = i;
            eventSection.isEvent = true;
            eventSection.GenerateContent(GlobalScript.Instance.eventPackages, i);
        }

        // Keeps the coming-soon item below every generated section.
        comingSoon.transform.SetAsLastSibling();
        comingSoon.SetActive(true);

        SetScrollPos();
        CheckTimeTrialOpenNotif();
    }

    public void CheckTimeTrialOpenNotif()
    {
        // For each time-trial event, walks packages in category order until a package_id exceeds
        // the checkpoint, so ids are expected to ascend; the event is open only if every package
        // up to the checkpoint is at 100.
        foreach (var timeTrialEvent in GlobalScript.Instance.timeTrialEvents)
        {
            bool isOpen = true;
            bool goOut = false;
            int cId = 0;
            foreach (var category in GlobalScript.Instance.categories)
            {
                foreach (var package in category.package)
                {
                    if (package.package_id <= timeTrialEvent.checkPointPackageId)
                    {
                        if(package.progress < 100)
                            isOpen = false;

                        // Records the index of the category that holds the checkpoint package.
                        if(package.package_id == timeTrialEvent.checkPointPackageId && timeTrialEvent.checkPointCategoryId != cId)
                            timeTrialEvent.checkPointCategoryId = cId;
                    }
                    else
                    {
                        goOut = true;
                        break;
                    }
                }
                cId++;
                if(goOut)
                    break;
            }
            timeTrialEvent.isOpen = isOpen;

            // isOpenNotif makes the panel show once per event; the whole list is then saved as
            // JSON so the flag survives reloads.
            if (timeTrialEvent.isOpen && !timeTrialEvent.isOpenNotif)
            {
                timeTrialEvent.isOpenNotif = true;
                ChallengeNotifPanel.Instance.challengeId = timeTrialEvent.id;
                ChallengeNotifPanel.Instance.notifText.text = "Tantangan " + (timeTrialEvent.id + 1) + " kini terbuka!";
                ChallengeNotifPanel.Instance.ShowPanel();

                var timeTrialJson = Newtonsoft.Json.JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);
                PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, timeTrialJson);
            }
        }
    }

    /// <summary>
    /// Also callable from the Inspector context menu.
    /// </summary>
    [ContextMenu("SetScrollPos")]
    public void SetScrollPos()
    {
        StartCoroutine(WaitScrollPos());
    }

    public void OpenTimeTrial()
    {
        // A locked menu plays the off sound and shows a warning instead of loading the scene.
        if(isTimeTrialMenuOpen)
        {
            SoundEffectsHelper.Instance.MakeButtonSound();
            UnityEngine.SceneManagement.SceneManager.LoadScene("SelectLevelTimeTrial");
        }
        else
        {
            SoundEffectsHelper.Instance.MakeButtonOffSound();
            TimeTrialPanel.Instance.OpenMenuWarning();
        }
    }

    private IEnumerator WaitScrollPos()
    {
        // Waits until there are at least as many children as categories before applying the saved
        // normalized scroll position.
        yield return new WaitUntil(() => transform.childCount >= GlobalScript.Instance.categories.Count);

        scrollPos = GlobalScript.Instance.latestScrollPos;
        scrollRect.verticalNormalizedPosition = scrollPos;
    }
}


[Serializable]
public class Category
{
    public int category_id;
    public string category_title;
    public string category_description;
    public string published;
    public string is_preload;

    public List<Package> package;
}

[Serializable]
public class Package
{
    public int package_id;
    public string package_title;
    public string package_description;
    public string category_id;
    public string published;
    /// <summary>
    /// Read as a percentage, with 100 meaning complete.
    /// </summary>
    public int progress;
    public bool isOpen;
    public string is_preload;
    /// <summary>
    /// Gift-point threshold assigned by CategoryManager.GenerateContent.
    /// </summary>
    public int giftOpen;
    public bool goldGiftClaimed;
    public List<Crossword> crossword;
}
