/*
 * Drives one time-trial entry in the selection list: its lock and play state, reward markers along
 * a score bar, reward amounts, and a countdown to local midnight once a reward has been claimed.
 * TimeTrialLevelManager instantiates it inactive, fills id, isOpen and ttEvent, then calls
 * SetRewardObjects, which activates the object, lays out the markers, writes amounts with hat
 * bonuses and animates the bar and score text. Start runs later, on the first active frame. It
 * sets needRefresh when a reward is claimed, and from then on Update keeps the timer panel and
 * text current each frame. OnClick and SavePlayerPrefs write ttEvent back into GlobalScript's list
 * and persist that whole list as JSON.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TimeTrialButton : MonoBehaviour
{
    /// <summary>
    /// Set to ttEvent.id by the manager, and used in the analytics and PlayerPrefs keys of regular
    /// events.
    /// </summary>
    public int id;
    public bool isSpecial;
    public bool isOpen;
    public bool isDoubleSyrup;

    public TimeTrialEvent ttEvent;
    public GameObject lockImage;
    public GameObject checkImage;
    public GameObject playImage;
    public GameObject doubleSyrupSticker;

    public GameObject progressPanel;
    public GameObject timerPanel;
    public Text textTitle;
    public Text textTimer;
    public Text textScore;
    public Text[] checkPointScoreTexts;
    public Text[] rewardPointTexts;
    public int score;
    public int[] checkPointScores;
    public int[] rewardPoints;
    public Image scoreBar;
    public Image[] rewardImages;
    public GameObject[] rewardObjects;
    public GameObject[] checkOverlays;
    public Sprite bedug;
    public Sprite ketupat;

    /// <summary>
    /// True once any of the first three rewards is claimed outside a level; it gates the midnight
    /// countdown in Update and the timer panel state.
    /// </summary>
    public bool needRefresh;
    public DateTime lastClaimDate;

    /// <summary>
    /// Readable copies of the current time, the next midnight and the gap between them, rewritten
    /// by each countdown pass.
    /// </summary>
    public string nowS, tomorrowS, timeToMidnightS;
    public int hoursToMidnight;

    void Start()
    {
        // Reads rewards[0..2], so every event needs at least three rewards.
        for (int i = 0; i < 3; i++)
        {
            // Only counts when no LevelManager instance exists; OnClick treats a present instance
            // as being inside a level.
            if (ttEvent.rewards[i].isClaimed && LevelManager.Instance == null)
            {
                needRefresh = true;

                if (ttEvent.lastRewardClaimDate.Date < lastClaimDate.Date)
                {
                    lastClaimDate = ttEvent.lastRewardClaimDate;
                }
            }
        }

        isDoubleSyrup = GlobalScript.Instance.eventAvailable && GlobalScript.Instance.timeTrialEventId == 10 && !ttEvent.isSpecial;

        // The sticker is optional on the prefab, so a missing reference just skips it.
        if (doubleSyrupSticker != null)
            doubleSyrupSticker.SetActive(isDoubleSyrup);
    }

    void Update()
    {
        if (needRefresh && LevelManager.Instance == null)//hitung mundur
        {
            DateTime now = DateTime.Now;
            // Adding a day and taking .Date gives the next local midnight: at 21:30 the diff is
            // 2:30:00, so totalSeconds is 9000 and Hours is 2.
            DateTime tomorrow = now.AddDays(1).Date;
            TimeSpan diff = tomorrow - now;

            nowS = now.ToString();
            tomorrowS = tomorrow.ToString();
            timeToMidnightS = diff.ToString();

            float totalSeconds = (float)diff.TotalSeconds;

            int hoursRaw = diff.Hours;
            // Keeps the hour count at least 1, so at 23:40 (Hours 0) it reads 1.
            hoursRaw = hoursRaw > 0 ? hoursRaw : 1;

            if (totalSeconds > 0)
            {
                hoursToMidnight = hoursRaw;
                textTimer.text = "Hadiah akan diperbarui dalam " + totalSeconds.FormatTimeHMS();
            }

            // Comparing first avoids calling SetActive on every frame.
            if (timerPanel.activeInHierarchy != needRefresh)
            {
                timerPanel.SetActive(needRefresh);
            }
        }
        else
        {
            if (timerPanel.activeInHierarchy)
            {
                timerPanel.SetActive(false);
            }
        }
    }

    public void SetRewardObjects()
    {
        // Recomputed here because amounts below are doubled for syrup rewards when this is true.
        isDoubleSyrup = GlobalScript.Instance.eventAvailable && GlobalScript.Instance.timeTrialEventId == 10;

        score = ttEvent.lastScores;
        // The manager instantiates the button inactive, and this is what shows it.
        gameObject.SetActive(true);

        // When the manager calls this right after instantiation, Start has not run yet, so
        // needRefresh still holds the prefab's value. The tween callback below syncs the panel
        // again later.
        if (needRefresh && LevelManager.Instance == null)//hitung mundur
        {
            DateTime now = DateTime.Now;
            DateTime tomorrow = now.AddDays(1).Date;
            TimeSpan diff = tomorrow - now;

            nowS = now.ToString();
            tomorrowS = tomorrow.ToString();
            timeToMidnightS = diff.ToString();

            hoursToMidnight = diff.Hours;
            hoursToMidnight = hoursToMidnight > 0 ? hoursToMidnight : 1;

            textTimer.text = "bisa diklaim lagi setelah " + hoursToMidnight + " jam";
            timerPanel.SetActive(true);
        }
        else
        {
            timerPanel.SetActive(false);
        }

        // Forces layout so the rect width read next matches the current canvas size.
        Canvas.ForceUpdateCanvases();
        // GetComponentInParent checks the bar's own object first, so this is the bar's own rect
        // width, while the left edge uses the parent's x minus half that width.
        float barLength = scoreBar.GetComponentInParent<RectTransform>().rect.width;
        float barFirstPos = scoreBar.transform.parent.localPosition.x - (barLength / 2f);

        print("panjang bar " + barLength);
        print("pos x awal " + barFirstPos);
        print("score " + score);
        for (int i = 0; i < rewardObjects.Length; i++)
        {
            // Places markers at thirds of the bar: width 600 with parent x 0 gives a left edge of
            // -300 and markers at -100, 100 and 300.
            float pointX = barFirstPos + (barLength / 3f * (i + 1));
            print("pos reward " + i + " = " + pointX);
            rewardObjects[i].transform.SetLocalPositionX(pointX);
        }

        for (int i = 0; i < rewardImages.Length; i++)
        {
            // The last image has no reward of its own and reuses the previous reward's currency.
            // With four images, index 3 shows rewards[2].
            if (i == rewardImages.Length - 1)
            {
                rewardImages[i].sprite = GlobalScript.Instance.currencySprites[(int)ttEvent.rewards[i - 1].currency];
            }
            else
            {
                rewardImages[i].sprite = GlobalScript.Instance.currencySprites[(int)ttEvent.rewards[i].currency];
            }
        }

        // Overlays index rewards directly, so there can be no more overlays than rewards.
        for (int i = 0; i < checkOverlays.Length; i++)
        {
            bool checkOn = ttEvent.rewards[i].isClaimed;
            checkOverlays[i].SetActive(checkOn);
        }

        for (int i = 0; i < checkPointScoreTexts.Length; i++)
        {
            checkPointScoreTexts[i].text = checkPointScores[i] + " soal";
        }

        // Each amount starts from the reward total, is doubled for syrup when isDoubleSyrup is
        // set, then gets hat bonuses. For example, 5 syrup doubles to 10 and a matching tier-0
        // effect worth 2 makes the first reward 12.
        for (int i = 0; i < rewardPointTexts.Length; i++)
        {
            int eventReward = ttEvent.rewards[i].total;

            if (isDoubleSyrup && ttEvent.rewards[i].currency == Currency.sirup)
            {
                eventReward *= 2;
            }

            Hat equipedHat = WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId];
            foreach (HatEffect effect in equipedHat.effects)
            {
                if (ttEvent.rewards[i].currency == effect.currency)
                {
                    // Tier 3 applies to every reward index, while any other tier applies only to
                    // its own index.
                    if (i == effect.tier || effect.tier == 3)
                    {
                        // The daily counter is reset when the effect was last used on another day,
                        // and a max of 0 means no cap.
                        if (effect.lastEffectUseDate.Date != DateTime.Now.Date)
                        {
                            effect.totalToday = 0;
                        }
                        if (effect.max == 0 || effect.totalToday < effect.max)
                        {
                            eventReward += effect.value;
                        }
                    }
                }
            }

            // Writes the hat back and saves on every reward, which persists any daily reset made
            // above.
            WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId] = equipedHat;
            WardrobeManager.Instance.SavePlayerPrefs();

            rewardPointTexts[i].text = eventReward.ToString();
        }

        // Resets to empty so each call animates from zero.
        scoreBar.fillAmount = 0;
        int maxScore = checkPointScores[checkPointScores.Length - 1];

        float timeAnim;
        if (score >= maxScore)
        {
            // Duration is 0.1 s per point, capped at the last checkpoint score, roughly matching
            // SetScore's pace. A score of 4 gives 0.4 s.
            timeAnim = 0.1f * maxScore;
        }
        else
        {
            timeAnim = 0.1f * score;
        }
        StartCoroutine(SetScore());
        // Image.fillAmount is clamped to 0..1 by Unity, so any score of 6 or more shows a full
        // bar.
        scoreBar.DOFillAmount(score / 6f, timeAnim).OnComplete(
            delegate
            {
                if (timerPanel.activeInHierarchy != needRefresh)
                {
                    timerPanel.SetActive(needRefresh);
                }
            });
    }

    IEnumerator SetScore()
    {
        // Counts up from 0 to the last score inclusive, one step every 0.1 s.
        for (int i = 0; i <= score; i++)
        {
            textScore.text = i.ToString();

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void OnClick()
    {
        // The selection is stored before the open check, so clicking a locked button still changes
        // GlobalScript's selected event.
        GlobalScript.Instance.selectedTimeTrialId = id;
        GlobalScript.Instance.selectedTimeTrialEvent = ttEvent;

        if (isOpen)
        {
            SoundEffectsHelper.Instance.MakeButtonSound();
            // Inside a level, the click returns to the selection scene instead of starting a run.
            if (LevelManager.Instance != null)
            {
                SceneManager.LoadScene("SelectLevelTimeTrial");
            }
            else
            {
                print("idTT " + id);
                // Counts every start, and is saved by SavePlayerPrefs before the scene loads.
                ttEvent.totalPlayDay++;

                if (isSpecial)
                {
                    // Logs the first play of each special event id once, using a 0/1 PlayerPrefs
                    // flag as the guard.
                    if (PlayerPrefs.GetInt("LogTimeTrialLevelEvent" + GlobalScript.Instance.timeTrialEventId) == 0)
                    {
                        AnalyticsManager.Instance.LogTimeTrialLevel(0, 0, true);
                        PlayerPrefs.SetInt("LogTimeTrialLevelEvent" + GlobalScript.Instance.timeTrialEventId, 1);
                    }

                    // Retention is logged on the first play, then at most once per calendar day,
                    // by comparing today with the stored date.
                    if (!PlayerPrefs.HasKey("LogTimeTrialPlayDayEvent" + GlobalScript.Instance.timeTrialEventId))
                    {
                        AnalyticsManager.Instance.LogTimeTrialRetention(0, ttEvent.totalPlayDay, true);
                        PlayerPrefs.SetString("LogTimeTrialPlayDayEvent" + GlobalScript.Instance.timeTrialEventId, DateTime.Now.ToString("s"));
                    }
                    else
                    {
                        // The value is written in the sortable ISO form, which DateTime.Parse reads
                        // whatever the device culture.
                        if (DateTime.Now.Date > DateTime.Parse(PlayerPrefs.GetString("LogTimeTrialPlayDayEvent" + GlobalScript.Instance.timeTrialEventId)).Date)
                        {
                            AnalyticsManager.Instance.LogTimeTrialRetention(0, ttEvent.totalPlayDay, true);
                            PlayerPrefs.SetString("LogTimeTrialPlayDayEvent" + GlobalScript.Instance.timeTrialEventId, DateTime.Now.ToString("s"));
                        }
                    }
                }
                else
                {
                    // Regular events use the same two-step logging, keyed by the button id instead
                    // of the event id.
                    if (PlayerPrefs.GetInt("LogTimeTrialLevelReg" + id) == 0)
                    {
                        AnalyticsManager.Instance.LogTimeTrialLevel(id, 0, false);
                        PlayerPrefs.SetInt("LogTimeTrialLevelReg" + id, 1);
                    }

                    if (!PlayerPrefs.HasKey("LogTimeTrialPlayDayReg" + id))
                    {
                        AnalyticsManager.Instance.LogTimeTrialRetention(id, ttEvent.totalPlayDay, false);
                        PlayerPrefs.SetString("LogTimeTrialPlayDayReg" + id, DateTime.Now.ToString("s"));
                    }
                    else
                    {
                        if (DateTime.Now.Date > DateTime.Parse(PlayerPrefs.GetString("LogTimeTrialPlayDayReg" + id)).Date)
                        {
                            AnalyticsManager.Instance.LogTimeTrialRetention(id, ttEvent.totalPlayDay, false);
                            PlayerPrefs.SetString("LogTimeTrialPlayDayReg" + id, DateTime.Now.ToString("s"));
                        }
                    }
                }

                // Saved before LoadScene so the incremented play count survives the scene change.
                SavePlayerPrefs();
                SceneManager.LoadScene("Time Trial");
            }
        }
        else
        {
            SoundEffectsHelper.Instance.MakeButtonOffSound();
            TimeTrialPanel.Instance.OpenLevelWarning();
        }
    }

    public void Refresh()
    {
        // The cost is handed over before ShowPanel so the panel opens with this event's price.
        RefreshTimeTrialPanel.Instance.refreshCost = ttEvent.refreshCost;
        RefreshTimeTrialPanel.Instance.ShowPanel(ttEvent);
    }

    public void SavePlayerPrefs()
    {
        // The event is put back at index ttEvent.id, so each event's id must equal its position in
        // the list. The whole list is then reserialized under that list's key.
        if (ttEvent.isSpecial)
        {
            GlobalScript.Instance.specialTimeTrialEvents[ttEvent.id] = ttEvent;

            string json = JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents);

            PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, json);
        }
        else
        {
            GlobalScript.Instance.timeTrialEvents[ttEvent.id] = ttEvent;

            string json = JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);

            PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, json);
        }
    }
}
