/*
 * Runs the settings panel. It restores the music and sound-effect toggles and the six social link
 * icons from saved values, fills the statistics and achievement texts, slides the panel in and out
 * with DOTween, and opens social links. Opening a link stores its tag and the time in linkOpened
 * and openLinkTime. OnApplicationFocus reads both when the app regains focus and logs whether the
 * user stayed away at least five seconds. Icon states and coin rewards rest on per-tag PlayerPrefs
 * flags, so each tag pays its reward once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class SettingManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so a script that reads it before this object's Start has run finds null.
    /// </summary>
    public static SettingManager Instance;
    public GameObject settingPanel;
    [Space(5)]
    [Header("Setting Buttons")]
    [Space(5)]
    public Toggle bgmToggle;
    public Toggle sfxToggle;
    /// <summary>
    /// Icons for the link buttons; each shows its Off sprite once the matching PlayerPrefs flag is
    /// 1, and its On sprite otherwise.
    /// </summary>
    public Image fb;
    public Image twitter;
    public Image ig;

    public Image fbChoco;
    public Image twitterChoco;
    public Image igChoco;

    /// <summary>
    /// Sprite pairs swapped by Start and OpenLink; the Choco set below serves the three Choco icons
    /// in the same way.
    /// </summary>
    public Sprite fbOn;
    public Sprite fbOff;
    public Sprite twitterOn;
    public Sprite twitterOff;
    public Sprite igOn;
    public Sprite igOff;

    public Sprite fbOnChoco;
    public Sprite fbOffChoco;
    public Sprite twitterOnChoco;
    public Sprite twitterOffChoco;
    public Sprite igOnChoco;
    public Sprite igOffChoco;

    /// <summary>
    /// Set by OpenLink; OnApplicationFocus subtracts it from the current time to measure how long
    /// the user was away.
    /// </summary>
    public DateTime openLinkTime;

    [Space(5)]
    [Header("Statistik")]
    [Space(5)]
    public Text textSoalTerjawab;
    public Text textTtsSelesai;
    public Text textEdisiSelesai;
    public Text textPlayTime;
    public Text textPlayTimeH;
    public Text textPlayTimeM;

    [Space(5)]
    [Header("Achievements")]
    [Space(5)]
    public string[] achievementTitles;
    /// <summary>
    /// Parallel to achievementTitles and read in ascending order by ShowPanel, so it needs at least
    /// as many entries as there are titles.
    /// </summary>
    public int[] achievementCheckpoints;
    public Text achievementText;
    public Text achievementNext;

    private static Dictionary<string, int> counts;

    [Space(5)]
    [Header("Socmed Links")]
    [Space(5)]
    public string fbLinkNet = "https://www.facebook.com/examplebroadcaster/";
    public string twitterLinkNet = "https://twitter.com/examplebroadcaster";
    public string igLinkNet = "https://www.instagram.com/examplebroadcaster";

    public string fbLinkChoco = "https://www.facebook.com/examplestudio/";
    public string twitterLinkChoco = "https://twitter.com/examplestudio";
    public string igLinkChoco = "https://www.instagram.com/examplebroadcaster";

    /// <summary>
    /// Tag of the last opened link, or "none"; OnApplicationFocus logs only a known tag and then
    /// resets it, so each open is timed once.
    /// </summary>
    public string linkOpened = "none";

    private void Start()
    {
        Instance = this;

        // Statistics are filled by a coroutine because AnalyticsManager may not exist yet when
        // Start runs.
        StartCoroutine(SetText());

        // A flag of 1 means the link was already opened and rewarded; GetInt returns 0 for a
        // missing key, so a fresh install shows every On sprite.
        fb.sprite = PlayerPrefs.GetInt("fb") == 1 ? fbOff : fbOn;
        twitter.sprite = PlayerPrefs.GetInt("twitter") == 1 ? twitterOff : twitterOn;
        ig.sprite = PlayerPrefs.GetInt("ig") == 1 ? igOff : igOn;

        fbChoco.sprite = PlayerPrefs.GetInt("fbChoco") == 1 ? fbOffChoco : fbOnChoco;
        twitterChoco.sprite = PlayerPrefs.GetInt("twitterChoco") == 1 ? twitterOffChoco : twitterOnChoco;
        igChoco.sprite = PlayerPrefs.GetInt("igChoco") == 1 ? igOffChoco : igOnChoco;

        // Any saved volume above zero counts as on.
        bgmToggle.isOn = SoundEffectsHelper.Instance.bgmVol > 0 ? true : false;
        sfxToggle.isOn = SoundEffectsHelper.Instance.sfxVol > 0 ? true : false;

        linkOpened = "none";
    }

    IEnumerator SetText()
    {
        // Polls each frame until the analytics singleton is assigned. The texts are written only
        // once, and ShowPanel later refreshes just the play time.
        yield return new WaitUntil(() => AnalyticsManager.Instance != null);
        textSoalTerjawab.text = AnalyticsManager.Instance.totalQuestionSolved + " soal";
        textTtsSelesai.text = AnalyticsManager.Instance.totalCrosswordCompleted + " TTS";
        textEdisiSelesai.text = AnalyticsManager.Instance.totalEditionOpened + " TTS";
        textPlayTime.text = Extensions.FormatTimeJM(GlobalScript.Instance.lifeTime);
    }

    // Update is called once per frame
    void Update()
    {
        // Escape closes the panel only while it is visible in the hierarchy.
        if(settingPanel.activeInHierarchy && Input.GetKeyUp(KeyCode.Escape))
        {
            ClosePanel();
        }
    }

    public void ShowPanel()
    {
        // ClosePanel clears this flag only after its slide-out has finished.
        GlobalScript.Instance.panelActive = true;
        settingPanel.SetActive(true);
        // DOComplete jumps any running tween to its end, so the From tweens below start from the
        // resting alpha and position rather than from a half-animated state.
        settingPanel.GetComponent<Image>().DOComplete();
        settingPanel.GetComponent<Image>().DOFade(0f, 0.2f).From();
        settingPanel.transform.GetChild(0).DOComplete();
        // From makes the content slide up from 1280 units below to its resting local position,
        // overshooting slightly because of OutBack.
        settingPanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.OutBack).From().SetDelay(0f);
        textPlayTime.text = Extensions.FormatTimeJM(GlobalScript.Instance.lifeTime);

        int questionSolved = AnalyticsManager.Instance.totalQuestionSolved;
        // Shows the title of the last checkpoint reached. Example: with checkpoints 0, 10, 50 and
        // 23 solved, i=0 and i=1 pass; at i=2, 23 < 50 gives diff 27 and shows title 1. With 60
        // solved, nothing stops the loop, and the last pass shows the top title and the
        // maximum-level text.
        for (int i = 0; i < achievementTitles.Length; i++)
        {
            if (questionSolved < achievementCheckpoints[i])
            {
                int diff = (achievementCheckpoints[i] - questionSolved);
                achievementText.text = achievementTitles[i-1];
                achievementNext.text = "Jawab " + diff + " soal lagi supaya makin pintar!";
                break;
            }
            else
            {
                if(i == achievementTitles.Length-1)
                {
                    achievementText.text = achievementTitles[i];
                    achievementNext.text = "Level Maksimal!";
                }
            }
        }
    }

    public void ClosePanel()
    {
        settingPanel.GetComponent<Image>().DOComplete();
        // The fade runs alongside the slide below; both last 0.2 seconds.
        settingPanel.GetComponent<Image>().DOFade(0f, 0.2f);
        settingPanel.transform.GetChild(0).DOComplete();
        // Saves the resting position and alpha, once a slide still running has finished, so the
        // panel can be reset after the slide-out and reopen correctly.
        var pos = settingPanel.transform.GetChild(0).localPosition;
        var currentAlpha = settingPanel.GetComponent<Image>().color.a;
        settingPanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f)
            .OnComplete(() => {
                settingPanel.SetActive(false);
                settingPanel.transform.GetChild(0).localPosition = pos;
                // Restores the saved alpha on a black colour, so the image's RGB also ends up
                // black.
                settingPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
                GlobalScript.Instance.panelActive = false;
            });
    }

    /// <summary>
    /// Expects one of the six tags in the switch. An unknown tag still sets its flag, grants coins
    /// and records the tag, but it opens and logs nothing.
    /// </summary>
    public void OpenLink(string socmedTag)
    {
        // Coins are granted only on the first open of each tag.
        if (PlayerPrefs.GetInt(socmedTag) == 0)
        {
            PlayerPrefs.SetInt(socmedTag, 1);
            GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinSocmed);
        }

        linkOpened = socmedTag;
        // Focus returning later is measured from this moment.
        openLinkTime = System.DateTime.Now;

        switch (socmedTag)
        {
            case "fb":
                // The flag was set to 1 above if it was 0, so the icon shows its Off sprite from
                // now on.
                fb.sprite = PlayerPrefs.GetInt("fb") == 1 ? fbOff : fbOn;
                Application.OpenURL(fbLinkNet);
                AnalyticsManager.Instance.LogOpenLink("Facebook NET");
                break;
            case "twitter":
                twitter.sprite = PlayerPrefs.GetInt("twitter") == 1 ? twitterOff : twitterOn;
                Application.OpenURL(twitterLinkNet);
                AnalyticsManager.Instance.LogOpenLink("Twitter NET");
                break;
            case "ig":
                ig.sprite = PlayerPrefs.GetInt("ig") == 1 ? igOff : igOn;
                Application.OpenURL(igLinkNet);
                AnalyticsManager.Instance.LogOpenLink("Instagram NET");
                break;
            case "fbChoco":
                fbChoco.sprite = PlayerPrefs.GetInt("fbChoco") == 1 ? fbOffChoco : fbOnChoco;
                Application.OpenURL(fbLinkChoco);
                AnalyticsManager.Instance.LogOpenLink("Facebook Choco");
                break;
            case "twitterChoco":
                twitterChoco.sprite = PlayerPrefs.GetInt("twitterChoco") == 1 ? twitterOffChoco : twitterOnChoco;
                Application.OpenURL(twitterLinkChoco);
                AnalyticsManager.Instance.LogOpenLink("Twitter Choco");
                break;
            case "igChoco":
                igChoco.sprite = PlayerPrefs.GetInt("igChoco") == 1 ? igOffChoco : igOnChoco;
                Application.OpenURL(igLinkChoco);
                AnalyticsManager.Instance.LogOpenLink("Google Play");
                break;
        }
    }

    /// <summary>
    /// Sends the toggle's new state to SoundEffectsHelper, which saves bgmVol as 1 or 0 and plays
    /// or pauses the music through SoundManager.
    /// </summary>
    public void OnToggle_Bgm()
    {
        SoundEffectsHelper.Instance.ToggleBgm(bgmToggle.isOn);
    }

    /// <summary>
    /// Only saves sfxVol; MakeSound checks it before each effect.
    /// </summary>
    public void OnToggle_Sfx()
    {
        SoundEffectsHelper.Instance.ToggleSfx(sfxToggle.isOn);
    }

    /// <summary>
    /// Unity also calls this when focus is lost, but only regaining it is handled. Example: focus
    /// back 7 seconds after OpenLink gives 7 &gt;= 5, logged as a visit of at least five seconds.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            // When no link was opened, openLinkTime still holds its default and the difference is
            // huge, but linkOpened is "none", so no case matches.
            TimeSpan diff = (System.DateTime.Now - openLinkTime);
            double seconds = diff.TotalSeconds;

            switch (linkOpened)
            {
                case "fb":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Facebook NET");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Facebook NET");
                    }
                    break;
                case "twitter":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Twitter NET");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Twitter NET");
                    }
                    break;
                case "ig":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Instagram NET");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Instagram NET");
                    }
                    break;

                case "fbChoco":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Facebook Choco");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Facebook Choco");
                    }
                    break;
                case "twitterChoco":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Twitter Choco");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Twitter Choco");
                    }
                    break;
                case "igChoco":
                    if (seconds >= 5)
                    {
                        AnalyticsManager.Instance.LogOpenLink5Sec("Google Play");
                    }
                    else
                    {
                        AnalyticsManager.Instance.LogOpenLinkLess5Sec("Google Play");
                    }
                    break;
            }

            // After the reset, a later focus change with no new link logs nothing.
            linkOpened = "none";
        }
    }
}
