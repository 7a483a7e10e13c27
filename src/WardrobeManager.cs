/*
 * Runs a wardrobe panel with two tabs, outfits (`wardrobes`) and hats (`hats`), and dresses a
 * Spine character to preview and wear them. Start restores the persisted outfit and hat selection
 * and saved hat data from PlayerPrefs, then re-applies per-item ownership keys and builds the UI.
 * Picking an item (ChangeWardrobe → SetWardrobe, or ChangeHat) previews it and shows the right
 * buy, claim or use button, based on ownership, prices and the event state held in GlobalScript.
 * Buy and claim methods spend currency, persist ownership and then wear the item through
 * UseWardrobe or UseHat, which persist the choice and refresh the characters on other panels.
 * While the panel is open the selection fields are only a preview: every open and close reloads
 * them from the persisted "wardrobe", "hat" and "hatId" keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;

public class WardrobeManager : MonoBehaviour
{
    /// <summary>
    /// Set in Start, not Awake, so it stays null for any script that reads it before this
    /// component's Start has run.
    /// </summary>
    public static WardrobeManager Instance;

    public GameObject wardrobePanel;
    /// <summary>
    /// Both are taken from wardrobePanel in Start: the overlay Image on the panel root and its
    /// first child as the moving panel. Show and Close animate these two.
    /// </summary>
    Image overlayImage;
    Transform panel;

    [Space(5)]
    public SkeletonAnimation solmeLioSpineAnimation;

    [Space(5)]
    public GameObject[] wardrobeButtons;
    /// <summary>
    /// Parallel to `hats` in the same way, with the same child layout as wardrobeButtons.
    /// </summary>
    public GameObject[] hatButtons;

    public Color selectedColor;
    public Color unselectedColor;

    /// <summary>
    /// The outfit being previewed. It can differ from the persisted "wardrobe" key while browsing,
    /// and is reset to that key on every open and close.
    /// </summary>
    public int selectedWardrobeId = 0;
    /// <summary>
    /// Index into `hats` of the hat being previewed. It is persisted as "hatId" only when UseHat
    /// runs.
    /// </summary>
    public int selectedHatId = 0;

    [Header("Panel Jas")]
    public GameObject PanelInfoJas;
    /// <summary>
    /// Placeholder sprite that outfit 6's button shows before its start date. SetButtonEvent also
    /// compares against it so that it never saves the placeholder as the outfit's own sprite.
    /// </summary>
    public Sprite kokoIjoSiluet;
    public Button buyCoinBtn;
    public Button buyBedugBtn;
    public Button buyKetupatBtn;
    public Button buyBenderaBtn;
    public UnityEngine.Purchasing.IAPButton buyIapBtn;
    public Button claimBtn;
    public Button useBtn;
    public GameObject bedugInfo;
    public GameObject ketupatInfo;
    public Text wardrobeNameText;
    public Text eventText;

    [Header("Panel Topi")]
    public GameObject PanelInfoTopi;
    public Button buyHatSyrupBtn;
    public Button buyHatDonatBtn;
    public Button buyHatGarudaBtn;
    public Button buyHatMicBtn;
    public Button buyHatTanganBtn;
    public Button claimHatBtn;
    public Button useHatBtn;
    public GameObject effectInfo;
    public GameObject conditionInfo;
    public GameObject syrupInfo;
    public GameObject donatInfo;
    public GameObject panelEfekTitle;
    public GameObject panelEfekKoin;
    public GameObject panelEfekSirup;
    public GameObject separator;
    public Text hatNameText;
    public Text conditionText;

    [Space(5)]
    public ScrollRect scrollRect;
    /// <summary>
    /// Last normalized position written by SetScrollPos.
    /// </summary>
    public float scrollPos;

    public string[] cakSkins;

    /// <summary>
    /// PlayerPrefs key that holds the whole `hats` array as JSON, written by SavePlayerPrefs and
    /// read back in Start.
    /// </summary>
    public string hatCollectionDataName = "hatCollections";
    [Space(5)]
    public int hatSlotId = 40;
    public string hatSlot = "costume-topi/topi0001";
    /// <summary>
    /// Attachment name passed to AtlasRegionAttacher to draw the hat. It is persisted under "hat"
    /// together with selectedHatId under "hatId".
    /// </summary>
    public string selectedHatAttachment = "costume-topi/topi0001";
    [Space(5)]
    public Wardrobe[] wardrobes;
    /// <summary>
    /// The array index is the hat id. A hat's conditionId is also an index into this array, naming
    /// the hat that must be owned before this one can be bought with sirup.
    /// </summary>
    public Hat[] hats;

    public GameObject scrollJas;
    public GameObject scrollTopi;
    public GameObject tabJas;
    public GameObject tabTopi;
    /// <summary>
    /// 0 selects the outfit tab and 1 the hat tab. No other value is handled.
    /// </summary>
    public int selectedTab = 0;

    private void Start()
    {
        Instance = this;

        overlayImage = wardrobePanel.GetComponent<Image>();
        panel = wardrobePanel.transform.GetChild(0);

        // Each selection key is seeded from the inspector default on first run and loaded from
        // PlayerPrefs after that. Show opens repeat the same three steps.
        if (!PlayerPrefs.HasKey("wardrobe"))
        {
            PlayerPrefs.SetInt("wardrobe", selectedWardrobeId);

        }
        else
        {
            selectedWardrobeId = PlayerPrefs.GetInt("wardrobe");
        }

        if (!PlayerPrefs.HasKey("hat"))
        {
            PlayerPrefs.SetString("hat", selectedHatAttachment);
        }
        else
        {
            selectedHatAttachment = PlayerPrefs.GetString("hat");
        }

        if (!PlayerPrefs.HasKey("hatId"))
        {
            PlayerPrefs.SetInt("hatId", selectedHatId);
        }
        else
        {
            selectedHatId = PlayerPrefs.GetInt("hatId");
        }

        // Only isOwned, isUsed and the effect counters (totalToday, lastEffectUseDate) are copied
        // from the saved JSON. Names, prices and other fields keep their inspector values. The
        // loop follows the saved array, so `hats` and each effects array must have at least as
        // many entries as were saved.
        if (PlayerPrefs.HasKey(hatCollectionDataName))
        {
            Hat[] hatData = JsonConvert.DeserializeObject<Hat[]>(PlayerPrefs.GetString(hatCollectionDataName));
            for (int i = 0; i < hatData.Length; i++)
            {
                hats[i].isOwned = hatData[i].isOwned;
                hats[i].isUsed = hatData[i].isUsed;

                for (int e = 0; e < hatData[i].effects.Length; e++)
                {
                    hats[i].effects[e].totalToday = hatData[i].effects[e].totalToday;
                    hats[i].effects[e].lastEffectUseDate = hatData[i].effects[e].lastEffectUseDate;
                }
            }
        }

        // Writes the merged array back at once, so the JSON key exists and matches the current
        // array layout.
        SavePlayerPrefs();

        SetTab(selectedTab);

        // This runs after the JSON merge, so an existing "hatIdOwned"+i key overrides the isOwned
        // value restored from JSON.
        CheckPlayerPrefs();
        // Run as a coroutine because the skeleton may not exist yet on this first frame;
        // SetWardrobe waits for it.
        StartCoroutine(SetWardrobe(selectedWardrobeId));

        // One-time analytics backfill. CekTopi sets the flag to 1, so later launches skip it.
        if (!PlayerPrefs.HasKey("CekAnalyticTopi") || PlayerPrefs.GetInt("CekAnalyticTopi") == 0)
        {
            StartCoroutine(CekTopi());

        }

        if (GlobalScript.Instance.eventAvailable)
        {
            SetButtonEvent();
        }

        // Shows the current sirup and donat balances beside the hat purchase options. This is set
        // once here; the buy methods hide these objects instead of updating them.
        syrupInfo.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalSirup.ToString();
        donatInfo.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalDonat.ToString();
    }
    private void Update()
    {
        // The back key closes the wardrobe only when it is the top layer. While the coin warning
        // or convert panel is open, those panels are left to handle it.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (wardrobePanel.activeInHierarchy && !CoinWarningPanel.Instance.warningPanel.activeInHierarchy && !InfoConvertPanel.Instance.convertPanel.activeInHierarchy)
            {
                ClosePanel();
            }
        }
    }

    /// <summary>
    /// Waits until AnalyticsManager exists, then logs one purchase event for each owned hat whose
    /// id is above 0, and marks the backfill as done.
    /// </summary>
    IEnumerator CekTopi()
    {
        yield return new WaitUntil(() => AnalyticsManager.Instance != null);

        print("CekAnalyticTopi");
        foreach (var hat in hats)
        {
            if (hat.isOwned)
            {
                if (hat.id > 0)
                {
                    AnalyticsManager.Instance.LogBuyWardrobe(hat.name);
                }
            }
        }
        PlayerPrefs.SetInt("CekAnalyticTopi", 1);
    }

    /// <summary>
    /// Reconciles ownership with one key per item. An existing key wins: 1 means owned, anything
    /// else means not owned. A missing key is seeded from the inspector flag, with Convert.ToInt32
    /// turning true or false into 1 or 0.
    /// </summary>
    public void CheckPlayerPrefs()
    {
        // check kalo setiap jas udah keunlock belom
        for (int i = 0; i < wardrobes.Length; i++)
        {
            if (PlayerPrefs.HasKey("wardrobeId" + i))
            {
                wardrobes[i].isOwned = PlayerPrefs.GetInt("wardrobeId" + i) == 1;
            }
            else
            {
                PlayerPrefs.SetInt("wardrobeId" + i, Convert.ToInt32(wardrobes[i].isOwned));
            }
        }

        // check kalo setiap topi udah keunlock belom
        for (int i = 0; i < hats.Length; i++)
        {
            if (PlayerPrefs.HasKey("hatIdOwned" + i))
            {
                hats[i].isOwned = PlayerPrefs.GetInt("hatIdOwned" + i) == 1;
            }
            else
            {
                PlayerPrefs.SetInt("hatIdOwned" + i, Convert.ToInt32(hats[i].isOwned));
            }
        }

    }

    /// <summary>
    /// Moves the current event's items forward in the button rows. `count` is the number of items
    /// outside the event, and each event item i goes to sibling index i - count + 1. For example,
    /// with 8 outfits where items 6 and 7 are event items, count is 6, so item 6 moves to index 1
    /// and item 7 to index 2, right after the first button. The loops index `wardrobes` and `hats`
    /// by button index, so the arrays must stay parallel.
    /// </summary>
    public void SetButtonEvent()
    {
        int count = wardrobes.Length;
        foreach (var item in wardrobes)
        {
            if (item.eventId == GlobalScript.Instance.eventId) count--;
        }

        int hatCount = hats.Length;
        foreach (var item in hats)
        {
            if (item.eventId == GlobalScript.Instance.eventId) hatCount--;
        }

        for (int i = 0; i < wardrobeButtons.Length; i++)
        {
            // The button's own sprite is stored first, so it can be shown again after the
            // silhouette swap below; a silhouette left by an earlier run is not stored.
            if (wardrobeButtons[i].transform.GetChild(0).GetComponent<Image>().sprite != kokoIjoSiluet)
                wardrobes[i].buttonSprite = wardrobeButtons[i].transform.GetChild(0).GetComponent<Image>().sprite;
            if (wardrobes[i].eventId == GlobalScript.Instance.eventId)
                wardrobeButtons[i].transform.SetSiblingIndex(i - count + 1);

            // jas syawal
            if (i == 6)
            {
                // Outfit 6 shows the placeholder silhouette until the day of timeTrial2StartTime,
                // and its real sprite from then on. SetWardrobe applies the same date rule to the
                // skin and the title.
                wardrobeButtons[i].transform.GetChild(0).GetComponent<Image>().sprite = DateTime.Now.Date >= GlobalScript.Instance.timeTrial2StartTime.dateTime.Date ? wardrobes[i].buttonSprite : kokoIjoSiluet;
            }
        }

        for (int i = 0; i < hatButtons.Length; i++)
        {
            // Unlike outfits, the hat icon is always stored without a placeholder check, because
            // hats never get a silhouette swap.
            hats[i].buttonSprite = hatButtons[i].transform.GetChild(0).GetComponent<Image>().sprite;
            if (hats[i].eventId == GlobalScript.Instance.eventId)
                hatButtons[i].transform.SetSiblingIndex(i - hatCount + 1);
        }
    }

    /// <summary>
    /// Shows the scroll list and info panel for the chosen tab and tints the two tab headers. Only
    /// the hat tab re-runs its preview (ChangeHat); the outfit preview is left as it is.
    /// </summary>
    public void SetTab(int tabId)
    {
        selectedTab = tabId;
        scrollJas.SetActive(selectedTab == 0);
        scrollTopi.SetActive(selectedTab == 1);

        PanelInfoJas.SetActive(selectedTab == 0);
        PanelInfoTopi.SetActive(selectedTab == 1);

        tabJas.GetComponent<Image>().color = selectedTab == 0 ? selectedColor : unselectedColor;
        tabTopi.GetComponent<Image>().color = selectedTab == 1 ? selectedColor : unselectedColor;
        if (selectedTab == 1)
        {
            ChangeHat(selectedHatId);
        }
    }

    /// <summary>
    /// Previews outfit `id` and sets the outfit info buttons. It first waits until the Spine
    /// skeleton exists, then hides the bendera, claim, event-text and coin controls so that each
    /// branch below only turns on what it needs.
    /// </summary>
    IEnumerator SetWardrobe(int id)
    {
        selectedWardrobeId = id;

        print("spine animation " + solmeLioSpineAnimation);
        print("spine animation skeleton" + solmeLioSpineAnimation.skeleton);
        yield return new WaitUntil(() => solmeLioSpineAnimation.skeleton != null);

        buyBenderaBtn.gameObject.SetActive(false);
        claimBtn.gameObject.SetActive(false);
        eventText.gameObject.SetActive(false);
        buyCoinBtn.gameObject.SetActive(false);

        // Owned: only the use button shows. It reads "Dipakai" and is disabled when `id` equals
        // the persisted "wardrobe" key, and reads "Pakai" otherwise.
        if (wardrobes[id].isOwned)
        {
            claimBtn.gameObject.SetActive(false);
            eventText.gameObject.SetActive(false);
            buyCoinBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(true);

            int selectedWardrobe = PlayerPrefs.GetInt("wardrobe");

            useBtn.GetComponentInChildren<Text>().text = selectedWardrobe == id ? "Dipakai" : "Pakai";
            useBtn.interactable = selectedWardrobe != id;

            buyBedugBtn.gameObject.SetActive(false);
            buyKetupatBtn.gameObject.SetActive(false);

            bedugInfo.SetActive(false);
            ketupatInfo.SetActive(false);
        }
        else
        {
            // Not owned, but part of the event that is running now. The event's gift outfit
            // (eventGiftId) shows the claim button once eventCleared is true, or the progress text
            // until then; event 11 never shows the claim button. For other outfits, event 11
            // offers a bendera purchase when the price is not 0, with text such as "3/5", enabled
            // only when the balance covers the price.
            if(GlobalScript.Instance.eventAvailable && wardrobes[id].eventId == GlobalScript.Instance.eventId)
            {
                // hadiah event
                if(id == GlobalScript.Instance.eventGiftId)
                {
                    if (wardrobes[id].eventId != 11)
                        claimBtn.gameObject.SetActive(GlobalScript.Instance.eventCleared);
                    eventText.gameObject.SetActive(!GlobalScript.Instance.eventCleared);
                    buyCoinBtn.gameObject.SetActive(false);
                    useBtn.gameObject.SetActive(false);

                }
                else
                {
                    claimBtn.gameObject.SetActive(false);
                    eventText.gameObject.SetActive(false);
                    buyCoinBtn.gameObject.SetActive(false);
                    useBtn.gameObject.SetActive(false);

                    if(GlobalScript.Instance.eventId == 11 && wardrobes[id].priceBendera != 0)
                    {
                        buyBenderaBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalBendera + "/" + wardrobes[id].priceBendera.ToString();
                        buyBenderaBtn.interactable = GlobalScript.Instance.totalBendera >= wardrobes[id].priceBendera;
                        buyBenderaBtn.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // Not owned and not part of the running event: a coin purchase with the price on
                // the button. Event-11 outfits only get the price text, while the button itself
                // stays hidden.
                claimBtn.gameObject.SetActive(false);
                eventText.gameObject.SetActive(false);
                if (wardrobes[id].eventId != 11)
                    buyCoinBtn.gameObject.SetActive(true);
                buyCoinBtn.GetComponentInChildren<Text>().text = wardrobes[id].priceCoin.ToString();

                useBtn.gameObject.SetActive(false);
            }
        }

        // set button
        for (int i = 0; i < wardrobeButtons.Length; i++)
        {
            // Highlights only the previewed button and shows a lock on every outfit that is not
            // owned.
            wardrobeButtons[i].GetComponent<Image>().color = i == id ? selectedColor : unselectedColor;
            wardrobeButtons[i].transform.Find("lock").gameObject.SetActive(!wardrobes[i].isOwned);
        }

        // set spine skin dan judul jas
        if(id == 6) // Jas Syawal
        {
            // Before the day of timeTrial2StartTime, outfit 6 previews as the "koko_siluet" skin
            // with a "Segera Hadir!" title and blackened ketupat icons. From that day on it shows
            // its real skin and name.
            bool isComeSoon = DateTime.Now.Date < GlobalScript.Instance.timeTrial2StartTime.dateTime.Date;

            ketupatInfo.transform.GetChild(0).GetComponent<Image>().color = isComeSoon ? Color.black : Color.white;
            buyKetupatBtn.transform.GetChild(0).GetComponent<Image>().color = isComeSoon ? Color.black : Color.white;
            solmeLioSpineAnimation.skeleton.SetSkin(isComeSoon ? "koko_siluet" : wardrobes[id].skinName);
            wardrobeNameText.text = isComeSoon ? "Segera Hadir!" : wardrobes[id].name;
        }
        else
        {
            solmeLioSpineAnimation.skeleton.SetSkin(wardrobes[id].skinName);
            wardrobeNameText.text = wardrobes[id].name;
        }
        // The slots are reset after the skin change so the new skin's attachments show. The hat is
        // then attached again, after that reset.
        solmeLioSpineAnimation.skeleton.SetSlotsToSetupPose();
        solmeLioSpineAnimation.GetComponent<AtlasRegionAttacher>().SetAttachment(selectedHatAttachment);
    }

    /// <summary>
    /// Persists the previewed hat as the worn one, under both the attachment name and the id, and
    /// locks the use button as "Dipakai". It then starts the SetWardrobe coroutines of the rate and
    /// reward panels, and of the three crossword animations when a CrosswordManager exists. Each
    /// coroutine is started on its owner's MonoBehaviour.
    /// </summary>
    public void UseHat()
    {
        PlayerPrefs.SetString("hat", selectedHatAttachment);
        PlayerPrefs.SetInt("hatId", selectedHatId);

        AnalyticsManager.Instance.LogUseWardrobe(hats[selectedHatId].name);

        useHatBtn.GetComponentInChildren<Text>().text = "Dipakai";
        useHatBtn.interactable = false;

        RatePanel.Instance.StartCoroutine(RatePanel.Instance.SetWardrobe());
        RewardPanel.Instance.StartCoroutine(RewardPanel.Instance.SetWardrobe());

        if (CrosswordManager.Instance != null)
        {
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.mainSpineAnimation.SetWardrobe());
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.alasanSpineAnimation.SetWardrobe());
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.completeSpineAnimation.SetWardrobe());
        }
    }

    public void ChangeWardrobe(int id)
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so this logs on the first interaction
        // ever and stays silent once the analytics side stores a non-zero value.
        if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstWardrobeInteraction) == 0)
        {
            AnalyticsManager.Instance.LogFirstWardrobeInteraction();
        }

        // Tapping the outfit already being previewed does nothing.
        if (selectedWardrobeId != id)
        {
            print("change wardrobe " + id);
            StartCoroutine(SetWardrobe(id));
        }
    }

    /// <summary>
    /// Previews hat `id` straight away, sets the use and buy buttons, effect panels and
    /// prerequisite text, and attaches the hat to the character. It does not wait for the skeleton,
    /// unlike SetWardrobe.
    /// </summary>
    public void ChangeHat(int id)
    {
        selectedHatId = id;
        selectedHatAttachment = hats[id].attachmentName;

        useHatBtn.gameObject.SetActive(hats[id].isOwned);
        int selectedHat = PlayerPrefs.GetInt("hatId");
        useHatBtn.GetComponentInChildren<Text>().text = selectedHat == id ? "Dipakai" : "Pakai";
        useHatBtn.interactable = selectedHat != id;

        // All five buy buttons are hidden first; at most one is turned on again below.
        buyHatDonatBtn.gameObject.SetActive(false);
        buyHatSyrupBtn.gameObject.SetActive(false);
        buyHatGarudaBtn.gameObject.SetActive(false);
        buyHatMicBtn.gameObject.SetActive(false);
        buyHatTanganBtn.gameObject.SetActive(false);
        

        // Choosing the currency for a hat that is not owned: event-12 hats offer mic if priceMic >
        // 0, otherwise tangan if priceTangan > 0. Event-11 hats offer garuda. Any other hat in the
        // running event offers donat. In each of these cases only while that event is the one
        // running. An event-11 or event-12 hat outside its event shows no buy button at all.
        if (!hats[id].isOwned)
        {
            if (hats[id].eventId == 12)
            {
                if (GlobalScript.Instance.eventAvailable &&
                    hats[id].eventId == GlobalScript.Instance.eventId)
                {
                    if (hats[id].priceMic > 0)
                    {
                        buyHatMicBtn.gameObject.SetActive(true);
                        buyHatMicBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalMic + "/" + hats[id].priceMic.ToString();
                        buyHatMicBtn.interactable = GlobalScript.Instance.totalMic >= hats[id].priceMic;
                    }
                    else if (hats[id].priceTangan > 0)
                    {
                        buyHatTanganBtn.gameObject.SetActive(true);
                        buyHatTanganBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalTangan + "/" + hats[id].priceTangan.ToString();
                        buyHatTanganBtn.interactable = GlobalScript.Instance.totalTangan >= hats[id].priceTangan;
                    }
                }
            }
            else if (hats[id].eventId == 11)
            {
                if (GlobalScript.Instance.eventAvailable &&
                    hats[id].eventId == GlobalScript.Instance.eventId)
                {
                    buyHatGarudaBtn.gameObject.SetActive(true);
                    buyHatGarudaBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalGaruda + "/" + hats[id].priceGaruda.ToString();
                    buyHatGarudaBtn.interactable = GlobalScript.Instance.totalGaruda >= hats[id].priceGaruda;
                }
            }
            else if (GlobalScript.Instance.eventAvailable &&
                hats[id].eventId == GlobalScript.Instance.eventId)
            {
                buyHatDonatBtn.gameObject.SetActive(true);
                buyHatDonatBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalDonat + "/" + hats[id].priceDonat.ToString();
                buyHatDonatBtn.interactable = GlobalScript.Instance.totalDonat >= hats[id].priceDonat;
            }
            else
            {
                // Every other hat is bought with sirup. The button is enabled only when the
                // balance covers the price and the prerequisite hats[conditionId] is owned. A hat
                // with conditionId 0 checks hat 0 here.
                buyHatSyrupBtn.gameObject.SetActive(true);
                buyHatSyrupBtn.GetComponentInChildren<Text>().text = GlobalScript.Instance.totalSirup + "/" + hats[id].priceSirup.ToString();
                buyHatSyrupBtn.interactable = GlobalScript.Instance.totalSirup >= hats[id].priceSirup &&
                    hats[hats[id].conditionId].isOwned;
            }
        }
        
        // set button
        for (int i = 0; i < hatButtons.Length; i++)
        {
            hatButtons[i].GetComponent<Image>().color = i == id ? selectedColor : unselectedColor;
            hatButtons[i].transform.Find("lock").gameObject.SetActive(!hats[i].isOwned);
        }

        hatNameText.text = hats[id].name;
        panelEfekTitle.SetActive(hats[id].effects.Length > 0);

        panelEfekKoin.SetActive(false);
        panelEfekSirup.SetActive(false);

        if(hats[id].effects.Length > 0)
        {
            // One effects panel per currency. If a hat has two effects of the same currency, the
            // later one's text wins. The sirup tier is shown 1-based: tier 0 displays as "#1".
            foreach (var item in hats[id].effects)
            {
                switch (item.currency)
                {
                    case Currency.koin:
                        panelEfekKoin.GetComponentInChildren<Text>().text = $"+{item.value} di semua hadiah\n(max {item.max} / hari)";
                        panelEfekKoin.SetActive(true);
                        break;
                    case Currency.sirup:
                        panelEfekSirup.GetComponentInChildren<Text>().text = $"+{item.value} di hadiah #{item.tier + 1}";
                        panelEfekSirup.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }

        // The separator appears only when both an effect list and an unmet prerequisite (the
        // condition text below) are shown.
        separator.SetActive(hats[id].effects.Length > 0 && hats[id].conditionId > 0 && !hats[hats[id].conditionId].isOwned);

        // cek store dan info kondisi beli dari kondisi sebelumnya
        conditionText.text = "Dapat dibeli setelah memiliki " + hats[hats[id].conditionId].name;
        conditionText.gameObject.SetActive(hats[id].conditionId > 0 && !hats[hats[id].conditionId].isOwned);

        // attach topi ke solmelio
        print("atlas region attacher null = " + (solmeLioSpineAnimation.GetComponent<AtlasRegionAttacher>() == null));
        solmeLioSpineAnimation.GetComponent<AtlasRegionAttacher>().SetAttachment(selectedHatAttachment);
    }

    /// <summary>
    /// Wears the previewed outfit: persists its id, marks it as the only outfit with isUsed, locks
    /// the use button as "Dipakai", and refreshes the other panels' characters in the same way as
    /// UseHat.
    /// </summary>
    public void UseWardrobe()
    {
        SoundEffectsHelper.Instance.MakeButtonSound();

        // jas
        int id = selectedWardrobeId;
        AnalyticsManager.Instance.LogUseWardrobe(wardrobes[id].name);

        PlayerPrefs.SetInt("wardrobe", id);

        for (int i = 0; i < wardrobes.Length; i++)
        {
            wardrobes[i].isUsed = (i == id);
        }

        int selectedWardrobe = PlayerPrefs.GetInt("wardrobe");
        useBtn.GetComponentInChildren<Text>().text = "Dipakai";
        useBtn.interactable = false;

        RatePanel.Instance.StartCoroutine(RatePanel.Instance.SetWardrobe());
        RewardPanel.Instance.StartCoroutine(RewardPanel.Instance.SetWardrobe());

        if (CrosswordManager.Instance != null)
        {
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.mainSpineAnimation.SetWardrobe());
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.alasanSpineAnimation.SetWardrobe());
            CrosswordManager.Instance.StartCoroutine(CrosswordManager.Instance.completeSpineAnimation.SetWardrobe());
        }
        
    }

    /// <summary>
    /// Coin purchase of the previewed outfit. On success it marks and persists ownership, unlocks
    /// the button, spends the coins through GlobalScript, and wears the outfit at once through
    /// UseWardrobe, which leaves the use button as a disabled "Dipakai". When coins are short, the
    /// coin warning panel opens.
    /// </summary>
    public void BuyWardrobeCoin()
    {
        int id = selectedWardrobeId;
        if (GlobalScript.Instance.coinCurrent >= wardrobes[id].priceCoin)
        {
            AnalyticsManager.Instance.LogBuyWardrobeCoin(wardrobes[id].name);

            wardrobes[id].isOwned = true;
            wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.SpendCoin(wardrobes[id].priceCoin);
            PlayerPrefs.SetInt("wardrobeId" + id, 1);

            buyCoinBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(true);

            useBtn.GetComponentInChildren<Text>().text = "Pakai";
            useBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseWardrobe();
        }
        else
        {
            CoinWarningPanel.Instance.ShowPanel();
        }
    }

    /// <summary>
    /// Spends bendera from GlobalScript and persists the new balance under flagDataName before
    /// wearing the outfit. The convert panel for bendera is opened last. A short balance opens the
    /// coin warning panel.
    /// </summary>
    public void BuyWardrobeBendera()
    {
        int id = selectedWardrobeId;
        if (GlobalScript.Instance.totalBendera >= wardrobes[id].priceBendera)
        {
            AnalyticsManager.Instance.LogBuyWardrobe(wardrobes[id].name, "Bendera");

            wardrobes[id].isOwned = true;
            wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalBendera -= wardrobes[id].priceBendera;
            PlayerPrefs.SetInt(GlobalScript.Instance.flagDataName, GlobalScript.Instance.totalBendera);

            PlayerPrefs.SetInt("wardrobeId" + id, 1);

            buyBenderaBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(true);

            useBtn.GetComponentInChildren<Text>().text = "Pakai";
            useBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseWardrobe();

            InfoConvertPanel.Instance.ShowPanel(Currency.bendera);
        }
        else
        {
            CoinWarningPanel.Instance.ShowPanel();
        }
    }

    /// <summary>
    /// Spends bedug on the previewed outfit and wears it. A short balance does nothing.
    /// </summary>
    public void BuyWardrobeBedug()
    {
        int id = selectedWardrobeId;
        if (GlobalScript.Instance.totalBedug >= wardrobes[id].priceBedug)
        {
            wardrobes[id].isOwned = true;
            wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalBedug -= wardrobes[id].priceBedug;
            PlayerPrefs.SetInt("wardrobeId" + id, 1);

            buyBedugBtn.gameObject.SetActive(false);
            bedugInfo.SetActive(false);
            ketupatInfo.SetActive(false);
            useBtn.gameObject.SetActive(true);

            useBtn.GetComponentInChildren<Text>().text = "Pakai";
            useBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseWardrobe();
        }
        else
        {

        }
    }

    /// <summary>
    /// Same flow as BuyWardrobeBedug, but paid in ketupat. A short balance does nothing.
    /// </summary>
    public void BuyWardrobeKetupat()
    {
        int id = selectedWardrobeId;
        if (GlobalScript.Instance.totalKetupat >= wardrobes[id].priceKetupat)
        {
            wardrobes[id].isOwned = true;
            wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalKetupat -= wardrobes[id].priceKetupat;
            PlayerPrefs.SetInt("wardrobeId" + id, 1);

            buyKetupatBtn.gameObject.SetActive(false);
            bedugInfo.SetActive(false);
            ketupatInfo.SetActive(false);
            useBtn.gameObject.SetActive(true);

            useBtn.GetComponentInChildren<Text>().text = "Pakai";
            useBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseWardrobe();
        }
        else
        {

        }
    }

    /// <summary>
    /// Grants the previewed outfit for free. It also sets "eventGiftClaimed"+id and the global
    /// eventGiftClaimed flag, then wears it.
    /// </summary>
    public void ClaimWardrobe()
    {
        int id = selectedWardrobeId;

        wardrobes[id].isOwned = true;
        PlayerPrefs.SetInt("wardrobeId" + id, 1);
        PlayerPrefs.SetInt("eventGiftClaimed"+id, 1);

        GlobalScript.Instance.eventGiftClaimed = true;
        wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);

        buyCoinBtn.gameObject.SetActive(false);
        claimBtn.gameObject.SetActive(false);
        useBtn.gameObject.SetActive(true);

        useBtn.GetComponentInChildren<Text>().text = "Pakai";
        useBtn.interactable = true;

        SoundEffectsHelper.Instance.MakePurchaseSound();

        UseWardrobe();
    }

    /// <summary>
    /// Grants ownership with no balance check of its own and, unlike the other purchase paths, does
    /// not wear the outfit: the use button is left enabled as "Pakai".
    /// </summary>
    public void BuyWardrobeIAP()
    {
        int id = selectedWardrobeId;
        AnalyticsManager.Instance.LogBuyWardrobeIAP(wardrobes[id].name);

        wardrobes[id].isOwned = true;
        wardrobeButtons[id].transform.Find("lock").gameObject.SetActive(false);
        PlayerPrefs.SetInt("wardrobeId" + id, 1);

        buyCoinBtn.gameObject.SetActive(false);
        useBtn.gameObject.SetActive(true);

        useBtn.GetComponentInChildren<Text>().text = "Pakai";
        useBtn.interactable = true;

        SoundEffectsHelper.Instance.MakePurchaseSound();
    }

    /// <summary>
    /// Pays for the previewed hat in sirup, persists the balance under sirupDataName and ownership
    /// under "hatIdOwned"+id, then wears it. The prerequisite is not checked here; only the
    /// button's interactable state enforces it.
    /// </summary>
    public void BuyHatSirup()
    {
        int id = selectedHatId;
        if (GlobalScript.Instance.totalSirup >= hats[id].priceSirup)
        {
            AnalyticsManager.Instance.LogBuyWardrobe(hats[id].name);

            hats[id].isOwned = true;
            hatButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalSirup -= hats[id].priceSirup;
            PlayerPrefs.SetInt(GlobalScript.Instance.sirupDataName, GlobalScript.Instance.totalSirup);

            PlayerPrefs.SetInt("hatIdOwned" + id, 1);

            buyHatSyrupBtn.gameObject.SetActive(false);
            syrupInfo.SetActive(false);
            donatInfo.SetActive(false);
            useHatBtn.gameObject.SetActive(true);

            useHatBtn.GetComponentInChildren<Text>().text = "Pakai";
            useHatBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseHat();
        }
        else
        {

        }
    }

    /// <summary>
    /// Same as BuyHatSirup, but paid in donat and persisted under donatDataName.
    /// </summary>
    public void BuyHatDonat()
    {
        int id = selectedHatId;
        if (GlobalScript.Instance.totalDonat >= hats[id].priceDonat)
        {
            AnalyticsManager.Instance.LogBuyWardrobe(hats[id].name);

            hats[id].isOwned = true;
            hatButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalDonat -= hats[id].priceDonat;
            PlayerPrefs.SetInt(GlobalScript.Instance.donatDataName, GlobalScript.Instance.totalDonat);

            PlayerPrefs.SetInt("hatIdOwned" + id, 1);

            buyHatDonatBtn.gameObject.SetActive(false);
            syrupInfo.SetActive(false);
            donatInfo.SetActive(false);
            useHatBtn.gameObject.SetActive(true);

            useHatBtn.GetComponentInChildren<Text>().text = "Pakai";
            useHatBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseHat();
        }
        else
        {

        }
    }

    /// <summary>
    /// Paid in garuda and persisted under garudaDataName. The garuda convert panel opens before the
    /// hat is worn.
    /// </summary>
    public void BuyHatGaruda()
    {
        int id = selectedHatId;
        if (GlobalScript.Instance.totalGaruda >= hats[id].priceGaruda)
        {
            hats[id].isOwned = true;
            hatButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalGaruda -= hats[id].priceGaruda;
            PlayerPrefs.SetInt(GlobalScript.Instance.garudaDataName, GlobalScript.Instance.totalGaruda);

            PlayerPrefs.SetInt("hatIdOwned" + id, 1);

            buyHatGarudaBtn.gameObject.SetActive(false);
            useHatBtn.gameObject.SetActive(true);

            useHatBtn.GetComponentInChildren<Text>().text = "Pakai";
            useHatBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            InfoConvertPanel.Instance.ShowPanel(Currency.garuda);

            UseHat();
        }
        else
        {

        }
    }

    /// <summary>
    /// Paid in mic and persisted under micDataName, then worn.
    /// </summary>
    public void BuyHatMic()
    {
        int id = selectedHatId;
        if (GlobalScript.Instance.totalMic >= hats[id].priceMic)
        {
            hats[id].isOwned = true;
            hatButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalMic -= hats[id].priceMic;
            PlayerPrefs.SetInt(GlobalScript.Instance.micDataName, GlobalScript.Instance.totalMic);

            PlayerPrefs.SetInt("hatIdOwned" + id, 1);

            buyHatMicBtn.gameObject.SetActive(false);
            useHatBtn.gameObject.SetActive(true);

            useHatBtn.GetComponentInChildren<Text>().text = "Pakai";
            useHatBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseHat();
        }
        else
        {

        }
    }

    /// <summary>
    /// Paid in tangan and persisted under tanganDataName, then worn.
    /// </summary>
    public void BuyHatTangan()
    {
        int id = selectedHatId;
        if (GlobalScript.Instance.totalTangan >= hats[id].priceTangan)
        {
            hats[id].isOwned = true;
            hatButtons[id].transform.Find("lock").gameObject.SetActive(false);
            GlobalScript.Instance.totalTangan -= hats[id].priceTangan;
            PlayerPrefs.SetInt(GlobalScript.Instance.tanganDataName, GlobalScript.Instance.totalTangan);

            PlayerPrefs.SetInt("hatIdOwned" + id, 1);

            buyHatTanganBtn.gameObject.SetActive(false);
            useHatBtn.gameObject.SetActive(true);

            useHatBtn.GetComponentInChildren<Text>().text = "Pakai";
            useHatBtn.interactable = true;

            SoundEffectsHelper.Instance.MakePurchaseSound();

            UseHat();
        }
        else
        {

        }
    }

    public void SetScrollPos(int id, int total)
    {
        // Float division maps the item to a 0–1 scroll position: id 3 of total 10 gives 0.3. A
        // total of 0 yields Infinity or NaN rather than an exception.
        scrollPos = (float)id / total;
        scrollRect.horizontalNormalizedPosition = scrollPos;
    }

    /// <summary>
    /// Opens the panel by sliding it up. It logs first-open analytics (plus a one-time event when
    /// coins are at least 100), reorders event buttons, and marks panelActive.
    /// </summary>
    public void ShowPanel()
    {
        if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstOpenWardrobe) == 0)
        {
            AnalyticsManager.Instance.LogFirstOpenWardrobe();
        }

        if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstOpenWardrobeCoin100) == 0 && GlobalScript.Instance.coinCurrent >= 100)
        {
            AnalyticsManager.Instance.LogFirstOpenWardrobeCoin100();
        }

        if (GlobalScript.Instance.eventAvailable)
        {
            SetButtonEvent();
        }

        GlobalScript.Instance.panelActive = true;
        wardrobePanel.SetActive(true);

        // DOComplete(true) snaps any running tween to its end first, so each From() tween starts
        // from the resting values. The overlay fades in from alpha 0, and the panel rises from y =
        // -1280 to its resting position.
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0f, 0.2f).From();
        panel.DOComplete(true);
        panel.DOLocalMoveY(-1280f, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0f);

        // The selection is reloaded from PlayerPrefs, so anything previewed but not worn in the
        // last session is dropped.
        if (!PlayerPrefs.HasKey("wardrobe"))
        {
            PlayerPrefs.SetInt("wardrobe", selectedWardrobeId);

        }
        else
        {
            selectedWardrobeId = PlayerPrefs.GetInt("wardrobe");
        }

        if (!PlayerPrefs.HasKey("hat"))
        {
            PlayerPrefs.SetString("hat", selectedHatAttachment);
        }
        else
        {
            selectedHatAttachment = PlayerPrefs.GetString("hat");
        }

        if (!PlayerPrefs.HasKey("hatId"))
        {
            PlayerPrefs.SetInt("hatId", selectedHatId);
        }
        else
        {
            selectedHatId = PlayerPrefs.GetInt("hatId");
        }

        eventText.text = GlobalScript.Instance.eventCrosswordCompleted + " / " + GlobalScript.Instance.eventTotalCrossword + " TTS Hidangan Spesial selesai";

        // Previews both the worn outfit and the worn hat, rewinds both lists to the start and
        // shows the outfit tab. ChangeHat runs even though the hat tab is hidden, so the hat info
        // and the attachment are current.
        StartCoroutine(SetWardrobe(selectedWardrobeId));
        ChangeHat(selectedHatId);
        scrollJas.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        scrollTopi.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        SetTab(0);
    }

    /// <summary>
    /// Same as ShowPanel, except the panel slides in from x = Screen.width after a 0.2 s delay and
    /// event buttons are not reordered.
    /// </summary>
    public void ShowPanelHorizontally()
    {
        if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstOpenWardrobe) == 0)
        {
            AnalyticsManager.Instance.LogFirstOpenWardrobe();
        }

        if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstOpenWardrobeCoin100) == 0 && GlobalScript.Instance.coinCurrent >= 100)
        {
            AnalyticsManager.Instance.LogFirstOpenWardrobeCoin100();
        }

        GlobalScript.Instance.panelActive = true;
        wardrobePanel.SetActive(true);

        overlayImage.DOComplete(true);
        overlayImage.DOFade(0f, 0.2f).From();
        panel.DOComplete(true);
        panel.DOLocalMoveX(Screen.width, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0.2f);

        if (!PlayerPrefs.HasKey("wardrobe"))
        {
            PlayerPrefs.SetInt("wardrobe", selectedWardrobeId);

        }
        else
        {
            selectedWardrobeId = PlayerPrefs.GetInt("wardrobe");
        }

        if (!PlayerPrefs.HasKey("hat"))
        {
            PlayerPrefs.SetString("hat", selectedHatAttachment);
        }
        else
        {
            selectedHatAttachment = PlayerPrefs.GetString("hat");
        }

        if (!PlayerPrefs.HasKey("hatId"))
        {
            PlayerPrefs.SetInt("hatId", selectedHatId);
        }
        else
        {
            selectedHatId = PlayerPrefs.GetInt("hatId");
        }

        eventText.text = GlobalScript.Instance.eventCrosswordCompleted + " / " + GlobalScript.Instance.eventTotalCrossword + " TTS Hidangan Spesial selesai";

        StartCoroutine(SetWardrobe(selectedWardrobeId));
        ChangeHat(selectedHatId);
        scrollJas.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        scrollTopi.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
        SetTab(0);
    }

    /// <summary>
    /// Opens straight onto outfit `id` with the vertical slide. Analytics, the PlayerPrefs reload,
    /// the hat preview and the tab and scroll reset are all skipped.
    /// </summary>
    public void ShowPanelId(int id)
    {
        GlobalScript.Instance.panelActive = true;
        wardrobePanel.SetActive(true);

        overlayImage.DOComplete(true);
        overlayImage.DOFade(0f, 0.2f).From();
        panel.DOComplete(true);
        panel.DOLocalMoveY(-1280f, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0f);

        StartCoroutine(SetWardrobe(id));
    }

    /// <summary>
    /// Fades the overlay out and slides the panel down to y = -1280. When the tween completes, the
    /// panel is deactivated and its position and alpha are restored.
    /// </summary>
    public void ClosePanel()
    {
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0, 0.2f);
        panel.DOComplete(true);
        // The resting position and alpha are captured once a running slide has finished and before
        // the tweens move them. OnComplete puts them back, so the next From() open starts from the
        // correct resting state.
        Vector3 pos = panel.localPosition;
        float currentAlpha = overlayImage.color.a;
        panel.DOLocalMoveY(-1280f, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() =>
        {
            wardrobePanel.SetActive(false);
            panel.localPosition = pos;
            // Only the alpha is kept, so the overlay's color is reset to black.
            overlayImage.color = new Color(0, 0, 0, currentAlpha);
            GlobalScript.Instance.panelActive = false;
        });
        // The selection snaps back to the worn items right away, before the slide ends, so
        // previewed but unworn choices are dropped.
        selectedWardrobeId = PlayerPrefs.GetInt("wardrobe");
        selectedHatAttachment = PlayerPrefs.GetString("hat");
        selectedHatId = PlayerPrefs.GetInt("hatId");
    }

    /// <summary>
    /// Horizontal counterpart of ClosePanel: the panel slides out to x = Screen.width, with the
    /// same restore on completion and the same selection reset.
    /// </summary>
    public void ClosePanelHorizontally()
    {
        overlayImage.DOComplete(true);
        overlayImage.DOFade(0, 0.2f);
        panel.DOComplete(true);
        Vector3 pos = panel.localPosition;
        float currentAlpha = overlayImage.color.a;

        print("scren width=" + Screen.width);
        panel.DOLocalMoveX(Screen.width, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() =>
        {
            wardrobePanel.SetActive(false);
            panel.localPosition = pos;
            overlayImage.color = new Color(0, 0, 0, currentAlpha);
            GlobalScript.Instance.panelActive = false;
        });
        selectedWardrobeId = PlayerPrefs.GetInt("wardrobe");
        selectedHatAttachment = PlayerPrefs.GetString("hat");
        selectedHatId = PlayerPrefs.GetInt("hatId");
    }

    /// <summary>
    /// Available from the component's inspector context menu. It deletes every key this class
    /// writes, including the unindexed "eventGiftClaimed" key. In-memory arrays and fields keep
    /// their values until the next Start.
    /// </summary>
    [ContextMenu("Reset Wardrobe Prefs")]
    public void ResetWardrobePrefs()
    {
        PlayerPrefs.DeleteKey("wardrobe");
        for (int i = 0; i < wardrobes.Length; i++)
        {
            PlayerPrefs.DeleteKey("wardrobeId" + i);
            PlayerPrefs.DeleteKey("eventGiftClaimed" + i);
        }

        PlayerPrefs.DeleteKey("hat");
        PlayerPrefs.DeleteKey("hatId");
        PlayerPrefs.DeleteKey(hatCollectionDataName);
        for (int i = 0; i < hats.Length; i++)
        {
            PlayerPrefs.DeleteKey("hatIdOwned" + i);
        }

        PlayerPrefs.DeleteKey("eventGiftClaimed");
    }

    /// <summary>
    /// Serializes the whole `hats` array, but Start only reads back the ownership, usage and
    /// effect-counter fields.
    /// </summary>
    public void SavePlayerPrefs()
    {
        var hatData = JsonConvert.SerializeObject(hats);
        PlayerPrefs.SetString(hatCollectionDataName, hatData);
    }
}
