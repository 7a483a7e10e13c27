/*
 * Runs one crossword screen in Unity. Start loads the puzzle from GlobalScript, and
 * GenerateCrossword builds a grid of shared cell buttons, links crossing words, seeds opened
 * letters and bonus coins, and selects a first question. SelectQuestion paints the active word and
 * rebuilds its letter pool through ShowAnswerButton. FillAnswer, UnfillAnswer and Backspace then
 * move selectedCellId along that word's cells until CheckAnswer compares the typed letters with
 * answer_true. Paid or ad-rewarded help goes through RevealLetter and SolveQuestion, and solved
 * words feed CheckComplete, which either picks another question or pays the completion reward. The
 * Crossword object is shared state that every handler changes, and SavePlayerPrefs stores it;
 * activePanel plus GlobalScript.Instance.panelActive tell Update what Escape should close.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Advertisements;
using BestHTTP;
using DG.Tweening;
using GoogleMobileAds.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Utility;
using Random = UnityEngine.Random;

#endregion

public class CrosswordManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null until this screen's Start has run and afterwards points at
    /// the most recent instance.
    /// </summary>
    public static CrosswordManager Instance;

    [Space(5)]
    [Header("Public Setting")]
    [Space(5)]
    public string fileName;

    /// <summary>
    /// Start builds it as a jar:file URL under the application data path; GetData and GetDataAsync
    /// branch on whether it contains "://", and GetDataFromResources replaces it with a Resources
    /// path.
    /// </summary>
    private string filePath;
    /// <summary>
    /// Only an inspector default: GenerateCrossword recomputes startX and startY from the panel
    /// size before placing any cell.
    /// </summary>
    public  float  startX = -300;
    public  float  startY = -357;
    /// <summary>
    /// Side length of one grid cell in UI units; both the panel size and each cell's position step
    /// by this amount.
    /// </summary>
    public  float  cellSize = 50;
    /// <summary>
    /// Border measured in cells, not units: SetPanelSize adds it to the grid length before
    /// multiplying by cellSize, so a margin of 2 leaves one empty cell on each side.
    /// </summary>
    public  float  margin = 2;
    /// <summary>
    /// SetPanelSize compares the grid size with this viewport to decide whether horizontal and
    /// vertical scrolling are allowed.
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// Prefab cloned once per distinct grid position; crossing words reuse the clone found by its
    /// name.
    /// </summary>
    public GameObject ttsButton;
    public Text       questionText;
    public Transform  answerPanel;
    /// <summary>
    /// Prefab instantiated once per character of the active question's answerChars.
    /// </summary>
    public AnswerBtnScript answerButton;
    /// <summary>
    /// Index into crossword.question of the active word; nearly every handler reads it, so it must
    /// stay a valid index.
    /// </summary>
    public int         selectedQuestionId;
    /// <summary>
    /// Cursor position inside the active question's cells list, not a grid id; FillAnswer writes
    /// into this cell and Backspace starts from it.
    /// </summary>
    public int         selectedCellId;

    /// <summary>
    /// SelectQuestion reads it to restore the colors of the word that was active before and to
    /// clear that word's typed letters.
    /// </summary>
    public int         prevQuestionId;
    /// <summary>
    /// Key that Update switches on when Escape is pressed, set alongside
    /// GlobalScript.Instance.panelActive by each panel that opens.
    /// </summary>
    public string      activePanel;
    /// <summary>
    /// Counts grid cells that do not belong to any preload question: each new cell of a non-preload
    /// word adds one, and a preload word passing through an existing cell takes one away. It is
    /// only passed to the completion analytics.
    /// </summary>
    public int         totalCharToFill;

    [Space(5)]
    [Header("Color Setting")]
    [Space(5)]
    public Color greenColor = new Color(0.5f,   1f, 0f);
    /// <summary>
    /// Flash color used by CheckAnswer for a wrong word before each cell gets back its earlier
    /// color.
    /// </summary>
    public Color redColor = new Color(1f,       0, 0);
    /// <summary>
    /// Background of the unopened cells of the active word other than the cursor cell.
    /// </summary>
    public Color yellowColor = new Color(1f,    1f, 0.5f);
    /// <summary>
    /// Background of the cursor cell; every cursor move swaps the old cell to yellowColor and the
    /// new one to this color.
    /// </summary>
    public Color darkYellowColor = new Color(1f, 0.75f, 0);
    /// <summary>
    /// Resting background of opened cells, and the color cells settle on after a flash when their
    /// Button is interactable.
    /// </summary>
    public Color grayColor = new Color(0.75f,   0.75f, 0.75f);

    [Space(5)]
    [Header("Data TTS")]
    [Space(5)]
    public Crossword crossword;

    public int         categoryId;
    public int         packageId;
    public int         ttsId;
    /// <summary>
    /// Coins paid when the whole crossword is finished. It is three per question for packageCount
    /// up to 4 and one per question after that.
    /// </summary>
    public int         bonusCoinTotal;
    /// <summary>
    /// 1-based rank of the current package across all categories, summed in Start; values up to 4
    /// raise both the completion bonus and the bonus-coin pickup.
    /// </summary>
    public int         packageCount;
    /// <summary>
    /// Either "reveal" or "solve"; OnClick_PayHelp and HandleShowResult switch on it to decide
    /// which help to apply after paying or after an ad.
    /// </summary>
    public string      selectedHelp = "reveal";

    [Space(5)]
    [Header("Panel Warning")]
    [Space(5)]
    public GameObject videoAdsWarningPanel;
    public GameObject videoAdsLoadingPanel;
    public GameObject coinWarningPanel;
    public GameObject tutorialWarningPanel;
    public GameObject adsOkButton;
    public Text       videoAdsStatusText;

    [Space(5)]
    [Header("Panel Alasan")]
    [Space(5)]
    public GameObject reasonPanel;
    public Text       reasonText;
    public Text       reasonText2;

    [Space(5)]
    [Header("Panel Solve w/ Help")]
    [Space(5)]
    public GameObject solveAnswerPanel;
    public Text       answer;

    [Space(5)]
    [Header("Panel Bantuan")]
    [Space(5)]
    public GameObject helpConfirmPanel;
    public GameObject revealButton;
    public GameObject solveButton;
    public GameObject shareButton;
    public GameObject shareAskButton;
    public GameObject deleteButton;
    public GameObject payCoinButton;
    public GameObject videoAdButton;
    public Text       helpText;
    public Text       helpCoinText;

    [Space(5)]
    [Header("Panel TTS Complete")]
    [Space(5)]
    public GameObject completePanel;

    public GameObject bonusCoinObject;
    public Text       bonusCoinText;
    public GameObject coinText;
    public GameObject coinEffectText;
    public GameObject coinEffectIcon;
    public GameObject giftPanel;
    public Transform  coinBox;

    private InterstitialAd interstitialVideo;

    [Space(5)]
    [Header("Spine Animation")]
    [Space(5)]
    public SolmeLioSpine mainSpineAnimation;

    public SolmeLioSpine nyerahSpineAnimation;
    public SolmeLioSpine alasanSpineAnimation;
    public SolmeLioSpine completeSpineAnimation;
    public SolmeLioSpine confettiSpineAnimation;
    public SolmeLioSpine sansakSpineAnimation;

    private RewardBasedVideoAd rewardBasedVideo;
    private bool               rewardClaimed;

    /// <summary>
    /// Background for open cells of the active word when that word is solved or preload; their text
    /// turns white on it.
    /// </summary>
    public Color darkGrayColor;
    /// <summary>
    /// Text color given back to open cells when their word stops being the active one.
    /// </summary>
    public Color fontColor;

    [Space(5)]
    [Header("Tutorial")]
    [Space(5)]
    public bool         tutorialMode;
    public Crossword    tutorialCrossword;

    [Space(5)]
    [Header("Bonus Coin Soal")]
    [Space(5)]
    public GameObject   bonusCoinSoal;
    /// <summary>
    /// Pre-placed coins reused for the extra flying coins in OnClick_BonusCoin, which reads indexes
    /// 0 to coinValue-2, so a value of 5 needs at least four entries.
    /// </summary>
    public GameObject[] bonusCoinPool;
    /// <summary>
    /// Parent for flying coin effects, so they are drawn apart from the grid cells they start on.
    /// </summary>
    public Transform bonusCoinPanel;

    /// <summary>
    /// Runs once per scene load: chooses the tutorial or the selected crossword, counts
    /// packageCount, sets the completion bonus, builds the grid, then fills the complete panel's
    /// coin pile and the help price.
    /// </summary>
    private void Start()
    {
        Instance = this;
        if (tutorialMode)
        {
            categoryId = GlobalScript.Instance.categoryIdTutor;
            packageId  = GlobalScript.Instance.packageIdTutor;
            ttsId      = GlobalScript.Instance.crosswordIdTutor;
            // Both branches build fileName and filePath the same way, from crosswordId, even in
            // tutorial mode where ttsId comes from crosswordIdTutor.
            fileName =  "tts" + GlobalScript.Instance.crosswordId;
            filePath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;

            // GetDataTutorial is called before tutorialCrossword is read, and that crossword is
            // what this screen plays.
            GlobalScript.Instance.GetDataTutorial();

            crossword = GlobalScript.Instance.tutorialCrossword;

        }

        else
        {
            categoryId = GlobalScript.Instance.categoryId;
            packageId  = GlobalScript.Instance.packageId;
            ttsId      = GlobalScript.Instance.crosswordId;
            fileName =  "tts" + GlobalScript.Instance.crosswordId;
            filePath = "jar:file://" + Application.dataPath + "!/assets/" + fileName;

            // ttsId indexes the crossword list of the package GlobalScript has selected.
            crossword = GlobalScript.Instance.selectedPackage.crossword[ttsId];

        }

        // packageCount ends up as the 1-based position of the current package when the packages
        // are counted across categories in order.
        for (int i = 0; i <= categoryId; i++)
        {
            for (int j = 0;  j < GlobalScript.Instance.categories[i].package.Count; j++)
            {
                // Example: with 3 packages in category 0 and 4 in category 1, categoryId 1 and
                // packageId 2, category 0 adds 3 and category 1 adds j = 0, 1, 2, giving 6. The
                // field is never reset here, so the sum relies on it starting at 0.
                if (i < categoryId) packageCount++;
                else if (j <= packageId) packageCount++;
            }
        }

        completePanel.SetActive(false);

        // Example: with 10 questions, packageCount 3 gives 30 coins and packageCount 6 gives 10.
        // In tutorial mode the value is still computed, but the panel shows coinCompleteTutor.
        bonusCoinTotal = packageCount <= 4 ? crossword.totalQuestion(false)*3 : crossword.totalQuestion(false);

        // bonusCoinTotal is set before the grid is built, since the coroutine has no yield before
        // its end and may pay the completion bonus within this call.
        StartCoroutine(GenerateCrossword(crossword, false));

        // The help and solve panels start hidden. The SelectQuestion call inside GenerateCrossword
        // has already started CloseHelpConfirmPanel, whose tween also deactivates the panel when
        // it ends.
        helpConfirmPanel.SetActive(false);
        solveAnswerPanel.SetActive(false);

        if(!tutorialMode)
        {
            bonusCoinText.text = bonusCoinTotal.ToString();
            // Spawns one coin object per bonus coin into coinBox for the complete panel;
            // CloseGiftPanel later flies every one of them to bonusCoinObject.
            GenerateGiftCoin(bonusCoinTotal, coinEffectIcon);

            // The label starts at the reveal price because selectedHelp starts as "reveal".
            helpCoinText.text = GlobalScript.Instance.coinReveal.ToString();
        }
        else
        {
            bonusCoinText.text = GlobalScript.Instance.coinCompleteTutor.ToString();
            GenerateGiftCoin(GlobalScript.Instance.coinCompleteTutor, coinEffectIcon);

            helpCoinText.text = GlobalScript.Instance.coinRevealTutor.ToString();
        }

        selectedHelp = "reveal";

        if (confettiSpineAnimation != null)
        {
            confettiSpineAnimation.gameObject.SetActive(false);
        }
    }

    private void InitiateAdMob()
    {
    }

    /// <summary>
    /// Editor context-menu action. It writes the crossword to persistentDataPath as fileName plus
    /// .json, stores it into the categories tree at categoryId, packageId and ttsId, and then
    /// writes the whole tree to crosswords/categoryAll.json.
    /// </summary>
    [ContextMenu("SaveJson")]
    private void SaveJson()
    {
        string path = string.Empty;
        string pathCategoryAll = string.Empty;

        path = Application.persistentDataPath + "/" + fileName + ".json";
        pathCategoryAll = Application.persistentDataPath + "/crosswords/categoryAll.json";
        string json = JsonConvert.SerializeObject(crossword);
        File.WriteAllText(path, json);

        GlobalScript.Instance.categories[categoryId].package[packageId].crossword[ttsId] = crossword;

        json = JsonConvert.SerializeObject(GlobalScript.Instance.categories);
        File.WriteAllText(pathCategoryAll, json);
    }

    /// <summary>
    /// Copies the crossword into GlobalScript's categories and stores the whole tree as JSON in
    /// PlayerPrefs under GlobalScript.Instance.dataName. Tutorial progress is never stored. It runs
    /// after grid building, bonus pickups and crossing updates, on losing focus and on quit.
    /// </summary>
    public void SavePlayerPrefs()
    {
        if (!tutorialMode)
        {
            // The package index is parsed from selectedPackage.package_title rather than taken
            // from packageId; int.Parse throws a FormatException when the title is not an integer.
            GlobalScript.Instance
                        .categories[categoryId].package[int.Parse(GlobalScript.Instance.selectedPackage.package_title)]
                        .crossword[ttsId] = crossword;
            string json = JsonConvert.SerializeObject(GlobalScript.Instance.categories);
            PlayerPrefs.SetString(GlobalScript.Instance.dataName, json);
        }
    }

    /// <summary>
    /// Loads the puzzle text from Resources at crosswords/category{c}/package{p}/tts{t}, using
    /// GlobalScript's current ids rather than the fields set in Start.
    /// </summary>
    private void GetDataFromResources()
    {
        int category = GlobalScript.Instance.categoryId;
        int package  = GlobalScript.Instance.packageId;
        int tts      = GlobalScript.Instance.crosswordId;
        filePath = "crosswords/category" + category + "/package" + package + "/tts" + tts;
        TextAsset textAsset = Resources.Load<TextAsset>(filePath);

        // The asset may be a bare Crossword object or one wrapped under a "data" key; the text
        // check picks which of the two gets deserialized.
        if (textAsset.text.Contains("\"data\":"))
        {
            JObject data = JObject.Parse(textAsset.text);
            crossword = JsonConvert.DeserializeObject<Crossword>(data["data"].ToString());
        }
        else
        {
            crossword = JsonConvert.DeserializeObject<Crossword>(textAsset.text);
        }
    }

    /// <summary>
    /// Sizes this RectTransform to the grid plus its margin and allows scrolling only on axes where
    /// the content is wider or taller than the viewport. Example: x_length 10, margin 2, cellSize
    /// 50 gives a width of 600.
    /// </summary>
    [ContextMenu("SetPanelSize")]
    public void SetPanelSize()
    {
        float width  = (crossword.x_length + margin) * cellSize;
        float height = (crossword.y_length + margin) * cellSize;
        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        // The viewport is switched off and on again before its rect size is read for the scroll
        // checks below.
        scrollRect.viewport.gameObject.SetActive(false);
        scrollRect.viewport.gameObject.SetActive(true);

        // A slack of 10 units keeps scrolling off when the grid is only marginally larger than the
        // viewport.
        scrollRect.horizontal = width - scrollRect.viewport.rect.width > 10;
        scrollRect.vertical   = height - scrollRect.viewport.rect.height > 10;
    }

    /// <summary>
    /// Reads the crossword JSON either over HTTP with BestHTTP, when filePath is a URL, or from
    /// disk. Only the disk branch goes on to start GenerateCrossword; the HTTP callback only
    /// replaces crossword.
    /// </summary>
    private void GetData()
    {
        string dataAsJson;

        if (filePath.Contains("://"))
        {
            // Progress text is appended to the Text on a child named "PathText2", which must exist
            // under this object or transform.Find returns null.
            transform.Find("PathText2").gameObject.GetComponent<Text>().text += "\n android nih";
            var getData = new HTTPRequest(new Uri(filePath), (req, resp) =>
            {
                if (req.State == HTTPRequestStates.Error)
                {
                    transform.Find("PathText2").gameObject.GetComponent<Text>().text += "\n" +
                                                                                        req.Exception.Message;
                }
                else
                {
                    transform.Find("PathText2").gameObject.GetComponent<Text>().text += "\n" + resp.DataAsText;
                }

                dataAsJson = resp.DataAsText;

                crossword = JsonConvert.DeserializeObject<Crossword>(dataAsJson);
            });

            // Send returns before the response arrives, so crossword is replaced later inside the
            // callback, not by the time GetData returns.
            getData.Send();
        }
        else
        {
            dataAsJson = File.ReadAllText(filePath);
            crossword = JsonConvert.DeserializeObject<Crossword>(dataAsJson);
            StartCoroutine(GenerateCrossword(crossword, true));
        }
    }

    /// <summary>
    /// Request callback that deserializes the response body into crossword. The JObject parse
    /// throws on text that is not a JSON object, before deserialization is reached.
    /// </summary>
    private void OnRequestFinished(HTTPRequest request)
    {
        var dataAsJson = request.Response.DataAsText;
        JObject data = JObject.Parse(dataAsJson);

        crossword = JsonConvert.DeserializeObject<Crossword>(dataAsJson);
    }

    /// <summary>
    /// Coroutine form of the load: waits for a UnityWebRequest when filePath is a URL, otherwise
    /// reads the file, then deserializes into crossword without building the grid.
    /// </summary>
    private IEnumerator GetDataAsync()
    {
        string dataAsJson;
        if (filePath.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.Send();

            if (www.isError)
            {
                transform.Find("PathText2").gameObject.GetComponent<Text>().text += "\n" + www.error;
            }
            else
            {
                // Show results as text
                dataAsJson = www.downloadHandler.text;
                transform.Find("PathText2").gameObject.GetComponent<Text>().text += "\n" + dataAsJson;
            }
            
            // The body text is taken after the request in both the error and the success case.
            dataAsJson = www.downloadHandler.text;
        }
        else
        {
            dataAsJson = File.ReadAllText(filePath);
        }

        crossword = JsonConvert.DeserializeObject<Crossword>(dataAsJson);
    }

    /// <summary>
    /// Builds the grid for cw in one pass per question. It then places bonus coins, picks the
    /// starting question, selects it, settles questions whose open letters already spell their
    /// answer, and saves. A cell is found by its name, so a second word through the same grid
    /// position reuses the first word's button and records the crossing in both questions. The
    /// isNewFile parameter is not read.
    /// </summary>
    private IEnumerator GenerateCrossword(Crossword cw, bool isNewFile = true)
    {
        // Set when a question's openText already equals answer_true while it is not marked solved;
        // such questions are marked solved below, and CheckCompleteBug runs at the end.
        bool isBug = false;
        // Must run before startX and startY are computed, because both are derived from the
        // sizeDelta it sets.
        SetPanelSize();

        if (mainSpineAnimation != null)
        {
            mainSpineAnimation.InitiateIdleSequences();
        }

        // Example: width 600, cellSize 50, margin 2 gives startX = -300 + 25 + 50 = -225, the
        // centre of the first cell after one border cell. startY mirrors this from the top, and UI
        // y falls as y_start grows.
        startX = -gameObject.GetComponent<RectTransform>().sizeDelta.x/2 + cellSize/2 + margin/2*cellSize;
        startY = gameObject.GetComponent<RectTransform>().sizeDelta.y/2  - cellSize/2 - margin/2*cellSize;

        // preloadQuestions can come back null from the stored data and is rebuilt from the
        // is_preload flags.
        if (cw.preloadQuestions == null)
        {
            cw.preloadQuestions = new List<Question>();
        }

        int qId = 0;
        float popUpDelay = 0f;
        foreach (Question q in cw.question)
        {
            // The Contains check keeps a question from being listed twice when the same Crossword
            // is built again.
            if (q.is_preload == "Y" && !cw.preloadQuestions.Contains(q))
            {
                cw.preloadQuestions.Add(q);
            }

            // x and y are local UI positions that move by cellSize, while xPos and yPos are grid
            // coordinates used only in the cell name.
            float x = startX + cellSize * q.x_start;
            float y = startY + cellSize * -1 * q.y_start;
            float xPos = q.x_start;
            float yPos = q.y_start;

            q.cells = new List<GameObject>();
            int i = 0;

            // openText is only initialised when empty, with one character per hint character and
            // '_' for an unknown letter. For category 0 with packageId and ttsId below 3, outside
            // tutorial mode, the hint's letters are copied in as given letters, so the hint "_A__"
            // yields "_A__"; otherwise it yields "____".
            if (q.openText == null || q.openText == String.Empty)
            {
                for (int j = 0; j < q.hint.Length; j++)
                {
                    if (categoryId == 0 && packageId < 3 && ttsId < 3)
                    {
                        if (q.hint[j].ToString() != "_" && !tutorialMode)
                        {
                            q.openText += q.hint[j].ToString();
                            continue;
                        }
                    }

                    q.openText += "_";
                }
            }

            // The crossing list is rebuilt from nothing on every generation, so stored crossings
            // are never trusted.
            q.intersectQuestion = new List<int>();
            q.answer_true.Replace('_', ' ');
            foreach (char c in q.answer_true)
            {
                // This name is the key that lets a crossing word find the same button later in the
                // pass.
                String btnName = "btn-" + xPos + "-" + yPos;
                GameObject btn = GameObject.Find(btnName);
                // An underscore in answer_true becomes a space at position i. The foreach keeps
                // enumerating the original string, so c is still '_' for the rest of this step.
                if(c.ToString() == "_")
                {
                    q.answer_true = q.answer_true.EditCharAt(" ",i);
                }
                // No button exists yet at this grid position: one is created, counted for
                // totalCharToFill unless the word is preload, and popped in.
                if (btn == null)
                {
                    if (q.is_preload != "Y")
                    {
                        totalCharToFill++;
                    }
                    popUpDelay = Random.Range(0f,0.4f);
                    btn = Instantiate(ttsButton, transform, false);
                    btn.transform.localPosition = new Vector2(x, y);
                    btn.name = btnName;
                    // From() animates from scale zero up to the prefab's scale after a random
                    // delay of 0 to 0.4 s, so cells appear at uneven times.
                    btn.transform.DOScale(Vector3.zero, 0.2f).SetDelay(popUpDelay).From().SetEase(Ease.OutBack);
                    popUpDelay += 0.05f;
                }
                else
                {
                    // questionList[0] is the question that created the cell. The crossing is
                    // recorded on both questions, and the Contains checks keep each list free of
                    // duplicates.
                    int intersectQId = btn.GetComponent<CellScript>().questionList[0];

                    if (!q.intersectQuestion.Contains(intersectQId))
                    {
                        q.intersectQuestion.Add(intersectQId);
                    }

                    if (!cw.question[intersectQId].intersectQuestion.Contains(qId))
                    {
                        cw.question[intersectQId].intersectQuestion.Add(qId);
                    }

                    // A preload word crossing an earlier cell takes that cell out of the count the
                    // earlier word added.
                    if (q.is_preload == "Y")
                    {
                        totalCharToFill--;
                    }
                }

                // Size, position and id below are overwritten by every word through the cell.
                // SelectQuestion sets cs.id again for whichever word is active, so a shared cell's
                // id always matches the active word.
                btn.GetComponent<RectTransform>().sizeDelta = new Vector2(cellSize, cellSize);

                CellScript cs = btn.GetComponent<CellScript>();
                cs.generatedPos = new Vector2(x, y);
                cs.id = i;
                // Letters are only seeded into cells whose Button is interactable.
                if (btn.GetComponent<Button>().interactable)
                {
                    // Order of precedence: a preload or solved word shows its own answer letter.
                    // Otherwise a stored openText letter is shown, then an early-puzzle hint
                    // letter. Last, a cell already owned by a preload word only updates openText.
                    if (q.is_preload == "Y" || q.isSolved)
                    {
                        btn.GetComponentInChildren<Text>().text = c.ToString();
                        btn.GetComponent<Image>().color         = grayColor;
                        cs.isOpen                               = true;
                    }
                    else if (q.openText[i].ToString() != "_")
                    {
                        btn.GetComponentInChildren<Text>().text = q.openText[i].ToString();
                        cs.isOpen                               = true;
                        btn.GetComponent<Image>().color         = grayColor;
                    }
                    else if (categoryId == 0 && packageId < 3 && ttsId < 3 &&
                             q.hint[i].ToString() != "_" && !tutorialMode)
                    {
                        btn.GetComponentInChildren<Text>().text = q.hint[i].ToString();
                        cs.isOpen = true;
                        btn.GetComponent<Image>().color = grayColor;
                    }
                    else if (isIntersectWithPreload(btn))
                    {
                        // Debug print; the cell keeps whatever a preload word has already shown,
                        // and only openText takes the answer letter.
                        print("berpotongan dengan preload");
                        q.openText = q.openText.EditCharAt(q.answer_true[i].ToString(), i);
                    }

                    // Any open cell, whether opened now or by an earlier crossing word, writes its
                    // answer letter into openText, so answer "KATA" with cell 1 open turns "____"
                    // into "_A__".
                    if (cs.isOpen)
                    {
                        q.openText = q.openText.EditCharAt(q.answer_true[i].ToString(), i);
                    }
                }

                if (cs.questionList == null)
                {
                    cs.questionList = new List<int>();
                }

                // questionList collects every question through the cell, so a count of 1 later
                // means the cell is not shared.
                cs.questionList.Add(qId);
                q.cells.Add(btn);

                // A question whose type is "MENDATAR" moves one column right per letter; any other
                // type moves one row down.
                if (q.type == "MENDATAR")
                {
                    x += cellSize;
                    xPos++;
                }
                else
                {
                    y -= cellSize;
                    yPos++;
                }

                i++;
            }
            
            // A word whose open letters already spell the answer is marked solved here, and isBug
            // makes the method run CheckCompleteBug at the end.
            if (q.openText == q.answer_true && !q.isSolved)
            {
                q.isSolved = true;
                isBug = true;
            }

            // Only non-preload words get a letter pool. It is generated once and then kept in the
            // stored data, with '*' marking letters used up by reveals.
            if (q.is_preload == "N")
            {
                if (q.answerChars == null || q.answerChars == String.Empty)
                {
                    q.answerChars = RandomAnswer(q);
                }
            }

            qId++;
        }

        // Places one bonus coin per question whose bonus is not claimed, on a cell that is not
        // shared with another word when possible.
        foreach (Question q in cw.question)
        {
            if (q.hasBonus && !q.bonusClaimed)
            {
                bool found = false;
                int index = 0;
                // The scan covers interior cells only, from index 1 to Count-2. A cell is skipped
                // when it is shared or when both its hint and its openText show a letter; the
                // first remaining cell takes the coin.
                for(int i = 1; i < q.cells.Count-1; i++)
                {
                    if (q.cells[i].GetComponent<CellScript>().questionList.Count == 1)
                    {
                        // The cell is kept when the hint has no letter here, or when the hint has
                        // one but openText still shows '_'.
                        if(!q.hint[i].Equals('_'))
                        {
                            if(!q.openText[i].Equals('_'))
                                continue;
                        }

                        found = true;
                        index = i;
                        break;
                    }
                }

                if(!found)
                {
                    // Fallback: the first cell when it is unshared and blank in the hint or
                    // openText, otherwise the last cell whether or not it is shared. Example: a
                    // five-letter word whose cells 1 to 3 are all crossed gets its coin on cell 0
                    // or cell 4.
                    if(q.cells[0].GetComponent<CellScript>().questionList.Count == 1 &&
                       (q.hint[0].Equals('_') || q.openText[0].Equals('_')))
                    {
                        index = 0;
                    }
                    else
                    {
                        index = q.cells.Count-1;
                    }

                    found = true;
                }

                GameObject coinObject = Instantiate(bonusCoinSoal, q.cells[index].transform, false);
                coinObject.SetActive(true);

                // For an unsolved word the coin sits behind the cell's letter, half transparent
                // and not clickable. SolveQuestion, CheckAnswer or CheckAnswerReveal later make it
                // opaque and clickable; a solved but unclaimed word shows it clickable at once.
                if(!q.isSolved)
                {
                    coinObject.transform.SetAsFirstSibling();
                    coinObject.GetComponent<Image>().color = new Color(1,1,1,0.5f);
                    coinObject.GetComponent<Button>().interactable = false;
                }

                q.bonusCoin = coinObject;
            }
        }

        // A selectedQuestion of -1 means nothing was stored: the start is a non-preload word
        // crossing a preload word. The break leaves only the inner loop, so a later preload word's
        // match replaces an earlier one, and with no match selectedQuestionId keeps its current
        // value.
        if (cw.selectedQuestion == -1)
        {
            foreach (Question preloadQuestion in cw.preloadQuestions)
            {
                foreach (int id in preloadQuestion.intersectQuestion)
                {
                    if (cw.question[id].is_preload != "Y")
                    {
                        cw.selectedQuestion = selectedQuestionId = id;
                        break;
                    }
                }
            }
        }
        else
        {
            // A stored selection is resumed as it is.
            selectedQuestionId = cw.selectedQuestion;
        }

        // SelectQuestion first resets the word at prevQuestionId, which at this point is whatever
        // the field already holds.
        SelectQuestion(cw.question[selectedQuestionId]);
        
        print("cek bug");

        // CheckCompleteBug only pays out when every question is now solved, so a single
        // auto-solved word on its own just stays solved.
        if (isBug)
        {
            print("ada bug");
            CheckCompleteBug(cw);
            print("bug dibenerin");
        }
        
        print("selesai generate crossword");
        // Stores the crossings, pools and openText values computed above; tutorial progress is
        // skipped inside SavePlayerPrefs.
        SavePlayerPrefs();

        // The only yield is at the very end, so StartCoroutine runs the whole build before
        // returning to Start.
        yield return null;
    }

    /// <summary>
    /// True when any preload word lists qId among its crossings; it depends on intersectQuestion
    /// lists built by GenerateCrossword.
    /// </summary>
    public bool isIntersectWithPreload(int qId)
    {
        bool isIntersect = false;
        foreach (Question q in crossword.preloadQuestions)
        {
            if (q.intersectQuestion.Contains(qId))
            {
                isIntersect = true;
                break;
            }
        }

        return isIntersect;
    }
    
    /// <summary>
    /// Matches by cell object against each preload word's cells.
    /// </summary>
    public bool isIntersectWithPreload(GameObject cell)
    {
        bool isIntersect = false;
        foreach (Question q in crossword.preloadQuestions)
        {
            // The null check skips preload words whose cells list has not been built yet during
            // GenerateCrossword's pass.
            if (q.cells != null && q.cells.Contains(cell))
            {
                isIntersect = true;
                break;
            }
        }
        return isIntersect;
    }

    /// <summary>
    /// Builds the letter pool for a word. One copy of each answer letter is removed from
    /// answer_straight, then the full answer is appended and the result is shuffled. An odd length
    /// is padded to even, and letters already open are struck out as '*'.
    /// </summary>
    public string RandomAnswer(Question q)
    {
        string randString = q.answer_straight;
        string trueAnswer = q.answer_true;

        // Example: answer_straight "KATABUMI" and answer "KATA" remove K, A, T and the second A,
        // leaving "BUMI"; an answer letter with no match removes nothing.
        for (int i = 0; i < trueAnswer.Length; i++)
        {
            for (int j = 0; j < randString.Length; j++)
            {
                if (randString[j] == trueAnswer[i])
                {
                    randString = randString.Remove(j, 1);
                    break;
                }
            }
        }

        // The remainder plus the answer, "BUMIKATA" in the example, guarantees every answer letter
        // is present exactly as often as it occurs in the answer.
        char[] chars = (randString + trueAnswer).ToCharArray();

        // Fisher–Yates shuffle: Random.Range with int arguments excludes its maximum, so index j
        // swaps with a random index from j to Length-1.
        for (var j = 0; j < chars.Length; j++)
        {
            var temp = chars[j];
            var randomIndex = Random.Range(j, chars.Length);
            chars[j] = chars[randomIndex];
            chars[randomIndex] = temp;
        }

        randString = new string(chars);

        // An odd count gets one extra copy of a random pool letter, so 7 letters become 8.
        if (chars.Length % 2 != 0)
        {
            randString += chars[Random.Range(0, chars.Length)].ToString();
        }
        
        print("random answer cek huruf yg udah kebuka");
        print(q.openText);
        
        // Letters already shown in openText are struck from the pool so the player cannot place
        // them again.
        randString = CheckOpenText(q.openText, randString);

        return randString;
    }

    /// <summary>
    /// For each non-'_' character of openText, replaces the first matching pool character with '*'.
    /// Each occurrence strikes at most one letter, letters not in the pool are ignored, and a
    /// struck '*' is never matched again. Example: openText "_A__" and pool "BAKA" give "B*KA".
    /// </summary>
    public string CheckOpenText(string openText, string randomAnswer)
    {
        foreach (var car in openText)
        {
            print(car.ToString());
            if (car.ToString() != "_")
            {
                print("bukan _");
                var i = 0;
                foreach (var c in randomAnswer)
                {
                    print(c.ToString());
                    if (car.ToString() == c.ToString())
                    {
                        print("sama");
                        randomAnswer = randomAnswer.EditCharAt("*", i);
                        print(randomAnswer);
                        break;
                    }

                    i++;
                }
            }
        }

        return randomAnswer;
    }

    /// <summary>
    /// Spawns one AnswerBtnScript per pool character of the active word, with ids 0 to n-1 matching
    /// positions in answerChars. A '*' position appears already used: button hidden, filler shown,
    /// isSelected true.
    /// </summary>
    public void ShowAnswerButton()
    {
        GridLayoutGroup gl         = answerPanel.gameObject.GetComponent<GridLayoutGroup>();
        // The panel width before buttons are added is kept to compare with afterwards and pick the
        // cell size.
        float           prevWidth  = answerPanel.GetComponent<RectTransform>().sizeDelta.x;

        string answerChars = crossword.question[selectedQuestionId].answerChars;

        int    i           = 0;
        float delay = 0f;

        // More than six pool letters switch the grid to a constraint count of 2, otherwise 1.
        if (answerChars.Length > 6)
        {
            gl.constraintCount = 2;
        }
        else
        {
            gl.constraintCount = 1;
        }

        // Each button pops in 0.05 s after the one before it.
        foreach (char c in answerChars)
        {
            AnswerBtnScript instantiatedAnswerButton = Instantiate(answerButton, answerPanel, false);
            instantiatedAnswerButton.gameObject.GetComponentInChildren<Text>().text = c.ToString();
            instantiatedAnswerButton.id                                             = i;
            i++;
            if(c.ToString() != "*")
            {
                instantiatedAnswerButton.button.transform.DOScale(Vector3.zero, 0.2f).SetDelay(delay).From().SetEase(Ease.OutBack);
                instantiatedAnswerButton.filler.transform.localScale = Vector3.zero;
            }
            else
            {
                instantiatedAnswerButton.button.transform.localScale                 = Vector3.zero;
                instantiatedAnswerButton.filler.transform.DOScale(Vector3.zero, 0.2f).SetDelay(delay).From().SetEase(Ease.OutBack);
                instantiatedAnswerButton.GetComponent<AnswerBtnScript>().isSelected = true;
            }

            delay += 0.05f;
        }

        // If adding the buttons widened the panel, the smaller 65x75 cells are used; otherwise
        // 75x85.
        if (prevWidth < answerPanel.GetComponent<RectTransform>().sizeDelta.x)
        {
            gl.cellSize = new Vector2(65, 75);
        }
        else
        {
            gl.cellSize = new Vector2(75, 85);
        }
    }

    /// <summary>
    /// Overload for callers holding the button's GameObject; it forwards to the AnswerBtnScript
    /// version.
    /// </summary>
    public void FillAnswer(char c, int id, GameObject btn) {
        FillAnswer(c, id, btn.GetComponent<AnswerBtnScript>());
    }

    /// <summary>
    /// Writes c into the cursor cell and links that cell to the pool button, releasing any button
    /// that filled it before. The cursor then moves to the next cell after it that is neither open
    /// nor filled. When the cursor was on the last cell or nothing free follows, the word is
    /// checked.
    /// </summary>
    public void FillAnswer(char c, int id, AnswerBtnScript btn)
    {
        GameObject cellObject                 = crossword.question[selectedQuestionId].cells[selectedCellId];
        Text       cellText                   = cellObject.GetComponentInChildren<Text>();
        cellText.text                         = c.ToString();

        // DOComplete ends a pop still running on the text, so the new pop starts from full scale.
        cellText.transform.DOComplete(true);
        cellText.transform.DOScale(0, 0.1f).From().SetEase(Ease.OutBack);
        
        // Typing over a filled cell gives its earlier button back to the pool through
        // UnselectButton.
        if (cellObject.GetComponent<CellScript>().isFilled)
        {
            cellObject.GetComponent<CellScript>().answerBtn.GetComponent<AnswerBtnScript>().UnselectButton();
        }
        
        // Typed letters are only linked here and never written into answerChars, so they are
        // temporary until the word is solved or revealed.
        cellObject.GetComponent<CellScript>().answerBtnId    = id;
        cellObject.GetComponent<CellScript>().answerBtn      = btn;
        cellObject.GetComponent<CellScript>().isFilled       = true;
        btn.GetComponent<AnswerBtnScript>().filledCell = cellObject;

        List<GameObject> cells = crossword.question[selectedQuestionId].cells;
        // Empty cells before the cursor are not revisited, so the check can run with gaps; the
        // joined text is then shorter than answer_true and counts as wrong.
        if (selectedCellId == cells.Count - 1)
        {
            CheckAnswer(crossword.question[selectedQuestionId]);
        }
        else
        {
            bool openCellNotFound = true;
            
            for (int i = selectedCellId + 1; i < cells.Count; i++)
            {
                if (!cells[i].GetComponent<CellScript>().isOpen && !cells[i].GetComponent<CellScript>().isFilled)
                {
                    cells[selectedCellId].GetComponent<Image>().color = yellowColor;
                    selectedCellId                                    = i;
                    cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;

                    openCellNotFound = false;
                    break;
                }
            }

            if (openCellNotFound)
            {
                CheckAnswer(crossword.question[selectedQuestionId]);
            }
        }
    }

    /// <summary>
    /// Clears one cell: gives back its pool button, shrinks away the letter unless the cell is
    /// open, and moves the cursor back when the cleared cell lies before it.
    /// </summary>
    public void UnfillAnswer(GameObject cell)
    {
        Text     cellText = cell.GetComponentInChildren<Text>();
        CellScript cs   = cell.GetComponent<CellScript>();

        if (cs.answerBtn != null)
        {
            AnswerBtnScript abs = cs.answerBtn.GetComponent<AnswerBtnScript>();
            abs.UnselectButton();
        }

        cs.isFilled = false;

        // An open cell keeps its letter and only loses its filled state and button link.
        if (!cs.isOpen)
        {
            // The text is emptied only when the shrink tween completes, and the scale is then
            // reset to one for the next letter.
            cellText.transform.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
            {
                cellText.text = String.Empty;
                cellText.transform.localScale = Vector3.one;
            });
        }

        cs.isFilled = false;
        cs.answerBtn   = null;
        List<GameObject> cells = crossword.question[selectedQuestionId].cells;
        
        // cs.id was set for the active word by SelectQuestion. Example: with the cursor at 3,
        // clearing cell 1 moves the cursor to 1, while clearing cell 4 leaves it at 3.
        if (cs.id < selectedCellId)
        {
            cells[selectedCellId].GetComponent<Image>().color = yellowColor;
            selectedCellId                                    = cs.id;
            cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;
        }
    }
    
    /// <summary>
    /// Clears the cursor cell if it holds a typed letter. Otherwise it walks back to the nearest
    /// cell with a typed letter, moves the cursor there and calls itself, and that second call
    /// clears it. Example: cells 0 to 3, cursor 3 empty, letter in 1: the cursor goes to 1 and cell
    /// 1 is cleared.
    /// </summary>
    public void Backspace(Transform image)
    {
        SoundEffectsHelper.Instance.MakeBackSpaceSound();
        image.DOScale(0.8f, 0.05f);
        image.DOScale(1f, 0.05f).SetDelay(0.05f);

        GameObject cell = crossword.question[selectedQuestionId].cells[selectedCellId];
        Text       cellText   = cell.GetComponentInChildren<Text>();

        // Open cells count as having no typed letter, so Backspace never removes a revealed or
        // crossing letter.
        if (cellText.text != String.Empty && !cell.GetComponent<CellScript>().isOpen)
        {
            UnfillAnswer(cell);
        }
        else if (selectedCellId > 0)
        {
            // The walk starts at the cursor cell itself, which already failed the test above, so
            // the first real candidate is the cell before it.
            for (int i = selectedCellId; i >= 0; i--)
            {
                cell = crossword.question[selectedQuestionId].cells[i];
                cellText = cell.GetComponentInChildren<Text>();

                if (cellText.text != String.Empty && !cell.GetComponent<CellScript>().isOpen)
                {
                    crossword.question[selectedQuestionId].cells[selectedCellId].GetComponent<Image>().color = yellowColor;
                    selectedCellId                                                                           = i;
                    crossword.question[selectedQuestionId].cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;
                    Backspace(image);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets up the help panel for a one-letter reveal: label, reveal price, the video-ad option and
    /// an enabled pay button. The text object is toggled and its layout rebuilt so the new label is
    /// sized before the panel opens.
    /// </summary>
    public void OnClick_RevealLetter()
    {
        selectedHelp   = "reveal";
        helpText.text = "Buka Huruf";
        helpCoinText.text = GlobalScript.Instance.coinReveal.ToString();
        videoAdButton.SetActive(true);
        payCoinButton.GetComponent<Button>().interactable = true;

        helpText.gameObject.SetActive(false);
        helpText.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(helpText.GetComponent<RectTransform>());

        OpenHelpConfirmPanel();
    }

    /// <summary>
    /// Delayed reveal used after an ad; see CRevealLetter.
    /// </summary>
    public void RevealLetter()
    {
        StartCoroutine(CRevealLetter());
    }

    /// <summary>
    /// Immediate reveal after an ad: closes the ads panel, opens one letter, and counts the ad in
    /// analytics and totalAdsReveal.
    /// </summary>
    public void RevealLetterFB()
    {
        CloseAdsWarningPanel();
        RevealLetter(crossword.question[selectedQuestionId]);

        AnalyticsManager.Instance.LogPlayAds();
        crossword.totalAdsReveal++;
    }

    /// <summary>
    /// Same as RevealLetterFB, except the 0.3 s wait is longer than the 0.2 s close tween of the
    /// ads panel started just before.
    /// </summary>
    private IEnumerator CRevealLetter()
    {
        CloseAdsWarningPanel();
        yield return new WaitForSeconds(0.3f);

        RevealLetter(crossword.question[selectedQuestionId]);

        AnalyticsManager.Instance.LogPlayAds();
        crossword.totalAdsReveal++;
    }

    /// <summary>
    /// Opens the first unopened cell of the word, then stops. A wrong typed letter there gives its
    /// button back first. Then one unused pool button with the right letter is struck, or, if the
    /// right letter was already typed, that button's id is struck. The cell shows the answer
    /// letter, opens and flashes green, and the end of the flash checks the word.
    /// </summary>
    public void RevealLetter(Question question)
    {
        int i = 0;
        
        SoundEffectsHelper.Instance.MakeRevealLetterSound();
        
        foreach(GameObject cell in question.cells)
        {
            if (!cell.GetComponent<CellScript>().isOpen)
            {
                // A filled cell holding the wrong letter gives its pool button back before the
                // reveal.
                if (cell.GetComponent<CellScript>().isFilled)
                {
                    if (cell.GetComponentInChildren<Text>().text != question.answer_true[i].ToString())
                    {
                        cell.GetComponent<CellScript>().answerBtn.GetComponent<AnswerBtnScript>().UnselectButton();
                    }
                }

                // The cell was empty or wrong: the first unused pool button showing the answer
                // letter is taken. If no such button is left, no pool letter is struck.
                if (!cell.GetComponent<CellScript>().isFilled ||
                    cell.GetComponentInChildren<Text>().text != question.answer_true[i].ToString())
                {
                    int j = 0;
                    // j counts children of answerPanel, which ShowAnswerButton created in
                    // answerChars order, so the child index equals the position in answerChars.
                    foreach (Transform ansButton in answerPanel)
                    {
                        AnswerBtnScript abs = ansButton.gameObject.GetComponent<AnswerBtnScript>();

                        if (abs.button.GetComponentInChildren<Text>().text ==
                            question.answer_true[i].ToString() && !abs.isSelected)
                        {
                            abs.isSelected = true;
                            abs.button.transform.DOComplete(true);
                            abs.filler.transform.DOComplete(true);
                            abs.button.transform.DOScale(0, 0.1f).SetEase(Ease.InBack);
                            abs.filler.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetDelay(0.1f);
                            question.answerChars = question.answerChars.EditCharAt("*", j);
                            break;
                        }

                        j++;
                    }
                }
                else
                {
                    // The right letter was already typed, so the button already linked to this
                    // cell is the one struck in answerChars.
                    question.answerChars = question.answerChars.EditCharAt("*",
                                                                                         cell.GetComponent<CellScript>()
                                                                                             .answerBtn
                                                                                             .GetComponent<AnswerBtnScript>()
                                                                                             .id);
                }

                cell.GetComponentInChildren<Text>().text = question.answer_true[i].ToString();
                // Moving the cell last in its parent draws its grow-and-shrink pulse above its
                // neighbours.
                cell.transform.SetAsLastSibling();
                cell.transform.DOComplete(true);
                cell.transform.DOScale(1.5f, 0.1f);
                cell.transform.DOScale(1f, 0.1f).SetDelay(0.1f);
                // openText records the revealed letter, so it stays open after the word is
                // deselected and comes back after a reload.
                question.openText = question.openText.EditCharAt(question.answer_true[i].ToString(), i);
                cell.GetComponent<CellScript>().isOpen = true;

                Image cellImage = cell.GetComponent<Image>();
                cellImage.DOComplete(true);

                cellImage.color = Color.white;

                // Paying is blocked until the flash ends and the word has been checked.
                payCoinButton.GetComponent<Button>().interactable = false;

                cellImage.DOColor(greenColor, 0.2f).SetEase(Ease.Linear)
                         .OnComplete(() =>
                         {
                             cellImage.color = grayColor;

                             // Tutorial step 2 waits for this reveal before logging and moving its
                             // pointer on.
                             if (tutorialMode && TutorialManager.Instance.currentSequence == 2)
                             {
                                 AnalyticsManager.Instance.LogTutorial(3);
                                 TutorialManager.Instance.NextPointerPos();
                             }

                             // A reveal that completes the word runs the full success path, with
                             // reason panel and coins; otherwise paying is enabled again.
                             if (CheckAnswerReveal(question))
                             {
                                 CorrectAnswerAnimation(question);
                             }
                             else
                             {
                                 payCoinButton.GetComponent<Button>().interactable = true;
                             }
                         });

                // Only one letter is revealed per call, so i is left at the opened cell's index,
                // or at cells.Count when every cell was already open.
                break;
            }

            i++;
        }

        // i is the index of the opened cell. When that was the cursor cell, the cursor moves on to
        // the next empty, unopened cell, or with none after it, to the next unopened cell, so the
        // next letter cannot overwrite the opened one.
        if (selectedCellId == i)
        {
            List<GameObject> cells = question.cells;
            if (selectedCellId != cells.Count - 1)
            {
                for (var j = selectedCellId + 1; j < cells.Count; j++)
                {
                    if (!cells[j].GetComponent<CellScript>().isOpen && !cells[j].GetComponent<CellScript>().isFilled)
                    {
                        cells[selectedCellId].GetComponent<Image>().color = yellowColor;
                        selectedCellId                                    = j;
                        cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;

                        break;
                    }
                }
                // Fallback when no empty cell follows: the loop condition stops as soon as the
                // cursor has moved, so it lands on the first unopened cell after i even if it is
                // filled. Example: cells 0 to 4, cell 2 revealed, cell 3 filled, cell 4 empty
                // gives cursor 4; if cell 4 were filled too, cursor 3.
                for (var j = selectedCellId + 1; j < cells.Count && selectedCellId == i; j++)
                {
                    if (!cells[j].GetComponent<CellScript>().isOpen)
                    {
                        cells[selectedCellId].GetComponent<Image>().color = yellowColor;
                        selectedCellId                                    = j;
                        cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Carries letters of q into crossing words that are neither solved nor preload. Each open cell
    /// shared with q writes its shown letter into the crossing word's openText and strikes one copy
    /// from its pool, then the crossword is saved.
    /// </summary>
    public void CheckOpenTextIntersect(Question q)
    {
        foreach (var id in q.intersectQuestion)
        {
            Question interQuestion = crossword.question[id];

            // Solved and preload crossing words are skipped, since their openText is already
            // complete.
            if (interQuestion.is_preload != "Y" && !interQuestion.isSolved)
            {
                var j = 0;
                foreach (GameObject cell in interQuestion.cells)
                {
                    // j is the cell's position within the crossing word, not within q.
                    if (cell.GetComponent<CellScript>().isOpen && q.cells.Contains(cell))
                    {
                        // Only an underscore is replaced, and only the new letter is struck, so a
                        // letter cannot be struck from the pool twice.
                        if (interQuestion.openText[j].ToString() == "_")
                        {
                            interQuestion.openText =
                                interQuestion.openText.EditCharAt(cell.GetComponentInChildren<Text>().text, j);
                            interQuestion.answerChars = CheckOpenText(cell.GetComponentInChildren<Text>().text,
                                                                      interQuestion.answerChars);
                        }
                    }

                    j++;
                }
            }
        }

        SavePlayerPrefs();
    }

    /// <summary>
    /// Editor context-menu action that solves every unsolved word in turn; each SolveQuestion pays
    /// coinCorrect and calls CheckComplete, so the last one triggers the completion reward.
    /// </summary>
    [ContextMenu("Skip")]
    public void SolveCrosswords()
    {
        foreach (Question q in crossword.question)
        {
            if (!q.isSolved)
            {
                SolveQuestion(q);
            }
        }
    }

    /// <summary>
    /// Sets up the help panel for solving the whole word: solve price, no video option, and a pay
    /// button enabled only when EnoughCoinSolve is true.
    /// </summary>
    public void OnClick_SolveQuestion()
    {
        selectedHelp = "solve";
        
        helpText.text = "Buka Jawaban";
        helpCoinText.text = GlobalScript.Instance.coinSolve.ToString();
        videoAdButton.SetActive(false);

        helpText.gameObject.SetActive(false);
        helpText.gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(helpText.GetComponent<RectTransform>());

        // The pay Button is taken to be the parent of helpCoinText.
        if (GlobalScript.Instance.EnoughCoinSolve())
        {
            helpCoinText.transform.parent.gameObject.GetComponent<Button>().interactable = true;
        }
        else
        {
            helpCoinText.transform.parent.gameObject.GetComponent<Button>().interactable = false;
        }

        OpenHelpConfirmPanel();
    }

    public void SolveQuestion()
    {
        SolveQuestion(crossword.question[selectedQuestionId]);
    }

    /// <summary>
    /// Fills every cell with the answer at once and opens it, marks the word solved, unlocks its
    /// bonus coin, pays coinCorrect with flying icons, logs, and calls CheckComplete. openText and
    /// answerChars are left alone; SelectQuestion later copies answer_true into openText for a
    /// solved word.
    /// </summary>
    public void SolveQuestion(Question question)
    {
        int   i     = 0;
        float delay = 0f;

        SoundEffectsHelper.Instance.MakeCorrectSound();
        
        foreach (GameObject cell in question.cells)
        {
            // Every cell is overwritten, including ones holding typed or crossing letters.
            cell.GetComponentInChildren<Text>().text = question.answer_true[i].ToString();
            cell.GetComponentInChildren<Text>().transform.DOScale(0, 0.2f).From().SetEase(Ease.OutBack);

            cell.GetComponent<CellScript>().isOpen = true;
            
            cell.GetComponent<Image>().color = Color.white;
            cell.transform.SetAsLastSibling();
            cell.transform.DOComplete(true);
            cell.transform.DOScale(1.5f, 0.1f).SetDelay(delay);
            cell.transform.DOScale(1f, 0.1f).SetDelay(0.1f+delay);

            Image cellImage = cell.GetComponent<Image>();
            cellImage.DOComplete(true);
            // Each cell's flash starts 0.05 s after the previous one; afterwards interactable
            // cells settle on grayColor and others on white.
            cellImage.DOColor(greenColor, 0.2f).SetDelay(delay).SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            cellImage.color = cell.GetComponent<Button>().interactable
                                                  ? grayColor
                                                  : Color.white;
                        });

            i++;
            delay += 0.05f;
        }

        // Example: five cells end with delay 0.25, plus 0.4 gives 0.65 s before the coin icons
        // finish flying.
        delay += 0.4f;

        question.isSolved = true;

        if (question.hasBonus && !question.bonusClaimed)
        {
            question.bonusCoin.transform.SetAsLastSibling();
            question.bonusCoin.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            question.bonusCoin.GetComponent<Button>().interactable = true;
        }

        ShowCoinEffectIcon(coinEffectIcon, question, GlobalScript.Instance.coinCorrect, delay);
        GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinCorrect);

        AnalyticsManager.Instance.LogSolveQuestion();

        // With words still unsolved this moves the selection on; otherwise it pays the completion
        // bonus.
        CheckComplete(crossword);
    }

    public void OnClick_CheckComplete()
    {
        CheckComplete(crossword);
    }

    /// <summary>
    /// Applies the help chosen in the panel. "reveal" checks EnoughCoinReveal and charges the
    /// tutorial or normal price. "solve" charges coinSolve with no check here, relying on
    /// OnClick_SolveQuestion having disabled the pay button when coins are short.
    /// </summary>
    public void OnClick_PayHelp()
    {
        Vector3 iconCoinPos = helpCoinText.transform.parent.position;

        switch (selectedHelp)
        {
            case "reveal":
                if(GlobalScript.Instance.EnoughCoinReveal()) {

                    if(mainSpineAnimation != null)
                    {
                        mainSpineAnimation.StartHelpSequences();
                    }

                    // The tutorial charges its own reveal price, and totalLontongReveal counts
                    // paid reveals for the completion analytics.
                    int coinValue = tutorialMode ? GlobalScript.Instance.coinRevealTutor : GlobalScript.Instance.coinReveal;
                    GlobalScript.Instance.SpendCoin(coinValue);
                    crossword.totalLontongReveal++;
                    RevealLetter(crossword.question[selectedQuestionId]);
                }
                else
                {
                    SoundEffectsHelper.Instance.MakeNotEnoughCoinSound();
                    ShowCoinWarningPanel();
                }
            break;

            // The solve branch also closes the help panel, while the reveal branch leaves it open
            // for further reveals.
            case "solve":
                GlobalScript.Instance.SpendCoin(GlobalScript.Instance.coinSolve);
                SolveQuestion(crossword.question[selectedQuestionId]);
                crossword.totalLontongAnswer++;
                CloseHelpConfirmPanel();
            break;
        }
    }

    /// <summary>
    /// Shows the ads warning panel with a message and activePanel key chosen by status; an unknown
    /// status keeps both the old text and the old key. Only "loading" hides the OK button.
    /// </summary>
    public void ShowAdsWarningPanel(string status)
    {
        switch(status)
        {
            case "loading":
            activePanel                       = "loadVideoAds";
            videoAdsStatusText.text           = "Memuat iklan";
            // "loadVideoAds" has no case in Update, so Escape does nothing while an ad loads.
            adsOkButton.SetActive(false);
            break;

            case "skipped":
            activePanel                     = "videoAdsSkipped";
            videoAdsStatusText.text         = "Harap tonton sampai selesai!";
            adsOkButton.SetActive(true);
            break;

            case "unavailable":
            activePanel                       = "videoAdsUnavailable";
            videoAdsStatusText.text           = "Iklan belum tersedia";
            adsOkButton.SetActive(true);
            break;

            case "failed":
            activePanel                     = "videoAdsUnavailable";
            videoAdsStatusText.text           = "Iklan gagal ditampilkan";
            adsOkButton.SetActive(true);
            break;

        }
        
        // panelActive makes Update route Escape through activePanel instead of the tutorial
        // prompt.
        GlobalScript.Instance.panelActive = true;

        videoAdsWarningPanel.SetActive(true);

        Image bgPanel = videoAdsWarningPanel.GetComponent<Image>();

        bgPanel.DOComplete(true);
        // From() tweens from the given value back to the current one, so the backdrop fades in and
        // the content rises from -1280 to where it rests.
        bgPanel.DOFade(0, 0.2f).From();

        Transform contentPanel = videoAdsWarningPanel.transform.GetChild(0);

        contentPanel.DOComplete(true);
        contentPanel.DOLocalMoveY(-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);
    }

    /// <summary>
    /// Slides and fades the ads panel out, then deactivates it and puts the content position and
    /// backdrop alpha back, so the next From() tween in ShowAdsWarningPanel ends at the right
    /// resting values.
    /// </summary>
    public void CloseAdsWarningPanel()
    {
        Image bgPanel          = videoAdsWarningPanel.GetComponent<Image>();
        Transform contentPanel = videoAdsWarningPanel.transform.GetChild(0);
        // Position and alpha are read before the running tweens are completed, so a close during
        // the opening animation restores mid-tween values.
        Vector3   pos          = contentPanel.localPosition;
        float     currentAlpha = bgPanel.color.a;

        bgPanel.DOComplete(true);
        bgPanel.DOFade(0, 0.2f);

        contentPanel.DOComplete(true);
        contentPanel.DOLocalMoveY(-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() =>
        {
            videoAdsWarningPanel.SetActive(false);
            contentPanel.localPosition = pos;
            bgPanel.color              = new Color(0, 0, 0, currentAlpha);

            GlobalScript.Instance.panelActive = false;
        });

        // The video button is enabled again at once, not when the closing tween ends.
        videoAdButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Same open animation as the ads panel, for the not-enough-coins warning under the key
    /// "coinEmpty".
    /// </summary>
    public void ShowCoinWarningPanel()
    {
        GlobalScript.Instance.panelActive = true;

        activePanel = "coinEmpty";

        coinWarningPanel.SetActive(true);

        Image bgPanel = coinWarningPanel.GetComponent<Image>();

        bgPanel.DOComplete(true);
        bgPanel.DOFade(0, 0.2f).From();

        Transform contentPanel = coinWarningPanel.transform.GetChild(0);

        contentPanel.DOComplete(true);
        contentPanel.DOLocalMoveY(-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);
    }

    /// <summary>
    /// Same close-and-restore pattern as CloseAdsWarningPanel, without touching the video button.
    /// </summary>
    public void CloseCoinWarningPanel()
    {
        Image bgPanel          = coinWarningPanel.GetComponent<Image>();
        Transform contentPanel = coinWarningPanel.transform.GetChild(0);
        Vector3   pos          = contentPanel.localPosition;
        float     currentAlpha = bgPanel.color.a;

        bgPanel.DOComplete(true);
        bgPanel.DOFade(0, 0.2f);

        contentPanel.DOComplete(true);
        contentPanel.DOLocalMoveY(-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() =>
        {
            coinWarningPanel.SetActive(false);
            contentPanel.localPosition = pos;
            bgPanel.color              = new Color(0, 0, 0, currentAlpha);

            GlobalScript.Instance.panelActive = false;
        });
    }

    /// <summary>
    /// Tutorial exit prompt, sliding in from one screen height below instead of the fixed 1280.
    /// </summary>
    public void ShowTutorialWarningPanel()
    {
        GlobalScript.Instance.panelActive = true;
        activePanel = "tutorial";
        tutorialWarningPanel.SetActive(true);

        Image bgPanel = tutorialWarningPanel.GetComponent<Image>();
        bgPanel.DOComplete(true);
        bgPanel.DOFade(0, 0.2f).From();

        Transform contentPanel = tutorialWarningPanel.transform.GetChild(0);
        contentPanel.DOComplete(true);
        // Using Screen.height keeps the slide fully off screen whatever the resolution.
        contentPanel.DOLocalMoveY(-Screen.height, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);

    }

    /// <summary>
    /// Closes the tutorial prompt. Unlike the other close methods, DOComplete runs before alpha and
    /// position are read, so a half-finished opening is completed first and its end values are what
    /// get restored.
    /// </summary>
    public void CloseTutorialWarningPanel()
    {
        Image bgPanel = tutorialWarningPanel.GetComponent<Image>();
        bgPanel.DOComplete(true);
        float currentAlpha = bgPanel.color.a;
        bgPanel.DOFade(0, 0.2f);

        Transform contentPanel = tutorialWarningPanel.transform.GetChild(0);
        contentPanel.DOComplete(true);
        Vector3 pos = contentPanel.transform.localPosition;

        contentPanel.transform.DOLocalMoveY(-Screen.height, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() =>
                                                                                                                {
                                                                                                                    tutorialWarningPanel.SetActive(false);
                                                                                                                    contentPanel.localPosition = pos;
                                                                                                                    bgPanel.color              = new Color(0, 0, 0, currentAlpha);

                                                                                                                    GlobalScript.Instance.panelActive = false;
                                                                                                                });
    }

    /// <summary>
    /// Starts the helper animation, then outside tutorial shows the loading panel, disables the
    /// video button and asks VideoAdsScript to show an ad for "reveal". In tutorial mode the letter
    /// is revealed at once without an ad.
    /// </summary>
    public void OnClick_VideoAds()
    {
        if(mainSpineAnimation != null)
        {
            mainSpineAnimation.StartHelpSequences();
        }

        if(!tutorialMode)
        {
            ShowAdsWarningPanel("loading");

            videoAdButton.GetComponent<Button>().interactable = false;
            VideoAdsScript.Instance.ShowVideoAds("reveal");
        }
        else
        {
            RevealLetter(crossword.question[selectedQuestionId]);

            // Tutorial step 3 waits for this free reveal before logging and moving its pointer on.
            if (tutorialMode && TutorialManager.Instance.currentSequence == 3)
            {
                AnalyticsManager.Instance.LogTutorial(4);
                TutorialManager.Instance.NextPointerPos();
            }
        }
    }

    /// <summary>
    /// Result callback for Unity Ads. Only Finished grants the help named by selectedHelp; Skipped
    /// and Failed show the matching warning panel and grant nothing.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                print("ads closed");
                CloseAdsWarningPanel();

                // A solve earned through an ad charges nothing and also closes the help panel.
                switch (selectedHelp)
                {
                        case "reveal":
                        RevealLetter(crossword.question[selectedQuestionId]);

                        AnalyticsManager.Instance.LogPlayAds();
                        crossword.totalAdsReveal++;
                        break;

                        case "solve":
                        SolveQuestion(crossword.question[selectedQuestionId]);
                        CloseHelpConfirmPanel();
                        break;
                }

                break;
            case ShowResult.Skipped:
                // Do not reward
                print("ads skipped");
                ShowAdsWarningPanel("skipped");
                break;
            case ShowResult.Failed:
                // Do not reward
                print("ads error");
                ShowAdsWarningPanel("failed");
                break;
        }
    }

    /// <summary>
    /// Shows the default Unity Ads placement without a readiness check, and the button is enabled
    /// again as soon as Show returns rather than when the ad ends.
    /// </summary>
    private void ShowSimpleVideoAds()
    {
        videoAdButton.GetComponent<Button>().interactable = false;

        print("check ads ready");

        print("ads is ready");
        Advertisement.Show(new ShowOptions
                           {
                               resultCallback = HandleShowResult
                           });
        print("show ads");

        videoAdButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Tries ad sources in a fixed order: the Unity "rewardedVideo" placement, a loaded Google
    /// rewarded video, any ready Unity ad, then a loaded Google interstitial. With none of them
    /// ready it shows the unavailable panel.
    /// </summary>
    private void CheckShowVideoAds()
    {
        videoAdButton.GetComponent<Button>().interactable = false;

        print("check ads ready");

        if (Advertisement.IsReady("rewardedVideo"))
        {
            print("ads is ready");
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult,};
            Advertisement.Show("rewardedVideo", options);
            print("show ads");

            videoAdButton.GetComponent<Button>().interactable = true;
        }
        else if (GoogleMobileAdsScript.Instance != null &&
                 GoogleMobileAdsScript.Instance.rewardBasedVideo.IsLoaded())
        {
            // Google ads report their result through GoogleMobileAdsScript, not through
            // HandleShowResult.
            videoAdButton.GetComponent<Button>().interactable = true;
            GoogleMobileAdsScript.Instance.ShowRewardedVideo("reveal");
        }
        else if (Advertisement.IsReady())
        {
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show(options);
            videoAdButton.GetComponent<Button>().interactable                                    = true;
        }
        else if (GoogleMobileAdsScript.Instance.interstitialVideo.IsLoaded())
        {
            videoAdButton.GetComponent<Button>().interactable = true;
            GoogleMobileAdsScript.Instance.ShowInterstitialVideo("reveal");
        }
        else
        {
            ShowAdsWarningPanel("unavailable");
            videoAdButton.GetComponent<Button>().interactable = true;
        }
    }

    /// <summary>
    /// Coroutine that never waits: it shows the "rewardedVideo" placement or, failing that, a
    /// default ad when the "video" placement is ready, closing the warning panel in both cases.
    /// </summary>
    private IEnumerator ShowVideoAds()
    {
        videoAdButton.GetComponent<Button>().interactable = false;

        print("check ads ready");

        if (Advertisement.IsReady("rewardedVideo"))
        {
            print("ads is ready");
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult,};
            Advertisement.Show("rewardedVideo", options);
            print("show ads");

            CloseAdsWarningPanel();
            videoAdButton.GetComponent<Button>().interactable = true;
        }
        else if (Advertisement.IsReady("video"))
        {
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show(options);
            CloseAdsWarningPanel();

            videoAdButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            ShowAdsWarningPanel("unavailable");
            videoAdButton.GetComponent<Button>().interactable = true;
        }

        yield break;
    }

    /// <summary>
    /// Random.Range(0, 10) yields 0 to 9, so values 6 to 9, four in ten, show "rewardedVideo" and
    /// the rest the default placement.
    /// </summary>
    private IEnumerator ShowVideoAdsRandom()
    {
        videoAdButton.GetComponent<Button>().interactable = false;

        print("check ads ready");
        if (Advertisement.IsReady())
        {
            print("ads is ready");
            ShowOptions options = new ShowOptions {resultCallback = HandleShowResult,};
            int rand = Random.Range(0, 10);
            if (rand > 5) Advertisement.Show("rewardedVideo", options);
            else Advertisement.Show(options);
            print("show ads");

            CloseAdsWarningPanel();
            videoAdButton.GetComponent<Button>().interactable = true;
        }
        else
        {
            ShowAdsWarningPanel("unavailable");
            videoAdButton.GetComponent<Button>().interactable = true;
        }

        yield break;
    }

    /// <summary>
    /// Keeps the video button disabled until Unity Ads reports an ad ready.
    /// </summary>
    private IEnumerator InitiateVideoAdButton()
    {
        videoAdButton.GetComponent<Button>().interactable = false;

        yield return new WaitUntil(() => Advertisement.IsReady());

        videoAdButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Shares a screenshot with text made of the answer length, the question text and a fixed link
    /// line through the NativeShare component on btn, then blocks both share buttons for two
    /// seconds.
    /// </summary>
    public void ShareSocmed(GameObject btn)
    {
        Question q = crossword.question[selectedQuestionId];
        string str = q.answer_true.Length + " Huruf - " + q.question_text + "\n" + "http://share.example/crossword";
        
        print(str);
        btn.GetComponent<NativeShare>().ShareScreenshotWithText(str);
        // The two-second block runs in parallel with the share sheet and does not wait for it to
        // close.
        StartCoroutine(WaitForShare());
    }

    private IEnumerator WaitForShare()
    {
        shareAskButton.GetComponent<Button>().interactable = false;
        shareButton.GetComponent<Button>().interactable = false;

        yield return new WaitForSeconds(2f);

        shareAskButton.GetComponent<Button>().interactable = true;
        shareButton.GetComponent<Button>().interactable = true;
    }

    public void Protes()
    {
        if(sansakSpineAnimation != null)
        {
            sansakSpineAnimation.StartProtesSequences();
        }
    }

    public void ClosePanel(GameObject panel)
    {
        panel.SetActive(false);
    }

    public void OpenPanel(GameObject panel)
    {
        panel.SetActive(true);
    }

    /// <summary>
    /// Activates the help panel and forces its layout: label rebuild, canvas update and the
    /// horizontal group's recalculation, so the price row is sized before the panel slides in from
    /// one screen width to the left after 0.1 s.
    /// </summary>
    public void OpenHelpConfirmPanel()
    {
        helpConfirmPanel.SetActive(true);

        LayoutRebuilder.ForceRebuildLayoutImmediate(helpText.GetComponent<RectTransform>());

        Canvas.ForceUpdateCanvases();

        HorizontalLayoutGroup hlg = helpText.gameObject.GetComponentInParent<HorizontalLayoutGroup>();
        hlg.CalculateLayoutInputHorizontal();
        hlg.CalculateLayoutInputVertical();
        hlg.SetLayoutHorizontal();
        hlg.SetLayoutVertical();

        float scroll = Screen.width * -1;

        helpConfirmPanel.transform.DOComplete(true);
        helpConfirmPanel.transform.DOLocalMoveX(scroll, 0.2f).SetEase(Ease.OutCubic).From().SetDelay(0.1f);
    }

    /// <summary>
    /// Slides the help panel out to the left, then restores its position and deactivates it.
    /// SelectQuestion calls this on every change of word, even when the panel is already hidden.
    /// </summary>
    public void CloseHelpConfirmPanel()
    {
        // The resting position is read before DOComplete, so closing during the slide-in restores
        // a mid-tween position.
        Vector3 pos = helpConfirmPanel.transform.localPosition;
        float   scroll = Screen.width * -1;

        helpConfirmPanel.transform.DOComplete(true);
        helpConfirmPanel.transform.DOLocalMoveX(scroll, 0.2f).SetEase(Ease.InCubic).OnComplete(() =>
        {
            helpConfirmPanel.transform.localPosition = pos;
            helpConfirmPanel.SetActive(false);
        });
    }

    /// <summary>
    /// After delay, marks a panel active and brings in the reason panel by fading its backdrop to
    /// 0.8 alpha and moving the content to local y 0. This panel is never deactivated: its hidden
    /// state is alpha 0, content at y -1280 and raycastTarget off, which CloseReasonPanel sets.
    /// </summary>
    IEnumerator OpenReasonPanel(float delay)
    {
        yield return new WaitForSeconds(delay);

        GlobalScript.Instance.panelActive = true;
        activePanel                         = "reasonPanel";
        reasonPanel.GetComponent<Image>().DOComplete(true);
        reasonPanel.GetComponent<Image>().DOFade(0.8f, 0.2f);
        reasonPanel.transform.GetChild(0).DOComplete(true);
        reasonPanel.transform.GetChild(0).DOLocalMoveY(0, 0.2f).SetEase(Ease.OutBack).SetDelay(0).OnComplete(() =>
        {
            if (alasanSpineAnimation != null)
            {
                alasanSpineAnimation.StartReasonPopUpSequences();
            }

            // Touches are blocked beneath the panel only once it has arrived.
            reasonPanel.GetComponent<Image>().raycastTarget = true;

            // Tutorial step 0 moves its pointer on once the first reason panel is shown.
            if (tutorialMode && TutorialManager.Instance.currentSequence.In(new[] {0}))
            {
                TutorialManager.Instance.NextPointerPos();
            }

            // Pay is enabled again here because RevealLetter disabled it before the word was
            // completed.
            payCoinButton.GetComponent<Button>().interactable = true;
        });
    }

    /// <summary>
    /// Hides the reason panel. Once the slide ends it clears panelActive, may show an interstitial
    /// outside tutorial or log a step in tutorial, and then calls CheckComplete to move on or
    /// finish.
    /// </summary>
    public void CloseReasonPanel()
    {
        activePanel = string.Empty;

        Vector3 pos          = reasonPanel.transform.GetChild(0).localPosition;
        float   currentAlpha = reasonPanel.GetComponent<Image>().color.a;

        reasonPanel.GetComponent<Image>().DOComplete(true);
        reasonPanel.GetComponent<Image>().DOFade(0, 0.2f);
        reasonPanel.transform.GetChild(0).DOComplete();
        reasonPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            GlobalScript.Instance.panelActive = false;

            if (alasanSpineAnimation != null)
            {
                alasanSpineAnimation.ClearTracks();
            }

            reasonPanel.GetComponent<Image>().raycastTarget = false;

            if (!tutorialMode)
            {
                // Interstitials are only considered without adFree and while the crossword still
                // has unsolved words.
                if (!GlobalScript.Instance.adFree && crossword.solvedQuestion(false) < crossword.totalQuestion(false))
                {
                    // At a count of 3 or 5 free interstitial credits are spent first, then a ready
                    // YouAppiScript ad, then a loaded Google interstitial. The counter resets only
                    // at 5, so counts 3 and 5 show ads and 4 is skipped.
                    if (GlobalScript.Instance.totalCorrectQuestion == 3)
                    {
                        if (GlobalScript.Instance.freeInterstitial > 0)
                        {
                            GlobalScript.Instance.freeInterstitial -= 1;
                        }
                        else if (YouAppiScript.Instance.interstitialAdReady())
                        {
                            YouAppiScript.Instance.showInterstitialAd();
                        }
                        else if (GoogleMobileAdsScript.Instance.interstitial.IsLoaded())
                        {
                            // A YouAppiScript load is started while the Google interstitial is
                            // shown.
                            YouAppiScript.Instance.loadInterstitialAd();
                            GoogleMobileAdsScript.Instance.ShowInterstitial();
                        }

                        print("interstitial-" + GlobalScript.Instance.totalCorrectQuestion);
                    }
                    else if (GlobalScript.Instance.totalCorrectQuestion == 5)
                    {
                        if (GlobalScript.Instance.freeInterstitial > 0)
                        {
                            GlobalScript.Instance.freeInterstitial -= 1;
                        }
                        else if (YouAppiScript.Instance.interstitialAdReady())
                        {
                            YouAppiScript.Instance.showInterstitialAd();
                        }
                        else if (GoogleMobileAdsScript.Instance.interstitial.IsLoaded())
                        {
                            YouAppiScript.Instance.loadInterstitialAd();
                            GoogleMobileAdsScript.Instance.ShowInterstitial();
                        }

                        print("interstitial-" + GlobalScript.Instance.totalCorrectQuestion);
                        GlobalScript.Instance.totalCorrectQuestion = 0;
                    }
                    else
                    {
                        print("skip interstitial-" + GlobalScript.Instance.totalCorrectQuestion);
                    }
                }
            }
            else if (tutorialMode && TutorialManager.Instance.currentSequence.In(new[] {1, 4, 5}))
            {
                // Tutorial steps 1, 4 and 5 log their own ids when the reason panel closes and
                // then move the pointer on.
                switch (TutorialManager.Instance.currentSequence)
                {
                    case 1:
                        AnalyticsManager.Instance.LogTutorial(2);
                        break;

                    case 4:
                        AnalyticsManager.Instance.LogTutorial(6);
                        break;

                    case 5:
                        AnalyticsManager.Instance.LogTutorial(8);

                        break;
                }

                TutorialManager.Instance.NextPointerPos();
            }

            // Runs after the slide-out, so the next word is selected only once the panel is gone.
            CheckComplete(crossword);
        });
    }

    /// <summary>
    /// After delay, activates the solve panel, fades its backdrop in and raises its content from
    /// -1000, then starts the spine animation when the move ends.
    /// </summary>
    IEnumerator OpenSolvePanel(float delay)
    {
        yield return new WaitForSeconds(delay);
        GlobalScript.Instance.panelActive = true;
        activePanel = "solvePanel";
        OpenPanel(solveAnswerPanel);

        solveAnswerPanel.GetComponent<Image>().DOComplete(true);
        solveAnswerPanel.GetComponent<Image>().DOFade(0, 0.2f).From();
        solveAnswerPanel.transform.GetChild(0).DOComplete(true);
        solveAnswerPanel.transform.GetChild(0).DOLocalMoveY(-1000, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0).OnComplete(() =>
        {
            if (nyerahSpineAnimation != null)
            {
                nyerahSpineAnimation.StartSolvePopUpSequences();
            }
        });
    }

    /// <summary>
    /// Slides the solve panel out, then restores content position and backdrop alpha, deactivates
    /// it and calls CheckComplete.
    /// </summary>
    public void CloseSolvePanel()
    {
        activePanel = string.Empty;

        Vector3 pos          = solveAnswerPanel.transform.GetChild(0).localPosition;
        float   currentAlpha = solveAnswerPanel.GetComponent<Image>().color.a;

        solveAnswerPanel.GetComponent<Image>().DOComplete(true);
        solveAnswerPanel.GetComponent<Image>().DOFade(0, 0.2f);
        solveAnswerPanel.transform.GetChild(0).DOComplete();
        solveAnswerPanel.transform.GetChild(0).DOLocalMoveY(-1000, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            GlobalScript.Instance.panelActive = false;
            solveAnswerPanel.transform.GetChild(0).localPosition = pos;
            ClosePanel(solveAnswerPanel);
            solveAnswerPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);

            CheckComplete(crossword);
        });
    }

    /// <summary>
    /// Runs the second stage of the complete panel: win sound, spine animation, fading out the gift
    /// overlay and flying every coin in coinBox into bonusCoinObject.
    /// </summary>
    public void CloseGiftPanel()
    {
        SoundEffectsHelper.Instance.MakeWinSound();
        
        if(completeSpineAnimation != null)
        {
            completeSpineAnimation.StartCompleteSequences();
        }

        // From here Escape leaves for level selection; during "completePanelGift" Escape has no
        // case in Update.
        activePanel = "completePanel";

        giftPanel.GetComponent<Image>().DOComplete(true);
        // The overlay's Image is disabled once faded, so it no longer covers the panel.
        giftPanel.GetComponent<Image>().DOFade(0, 0.5f).OnComplete(() =>
                                                                   {
                                                                       giftPanel.GetComponent<Image>().enabled = false;
                                                                   });

        // Each coin starts after a random delay of 0 to 0.5 s and is hidden when it arrives.
        foreach(Transform coin in coinBox)
        {
            coin.DOMove(bonusCoinObject.transform.position, 0.2f).SetEase(Ease.InBounce).SetDelay(Random.Range(0.0f, 0.5f))
                .OnComplete(() =>
                            {
                                coin.gameObject.SetActive(false);
                            });
        }
    }

    /// <summary>
    /// Gives the completion rewards without any UI when the app quits on the reason panel. It
    /// awards cw.totalQuestion(false) coins rather than bonusCoinTotal.
    /// </summary>
    public void CheckCompleteOnForceClose(Crossword cw)
    {
        if (cw.solvedQuestion(false) == cw.totalQuestion(false))
        {
            GlobalScript.Instance.AddGift(GlobalScript.Instance.giftComplete);

            if (!tutorialMode)
            {
                GlobalScript.Instance.AddCoin(cw.totalQuestion(false));

                // Example: categoryId 0, package title "2", ttsId 4 and title "X" give
                // "01-03-05-X"; the package part is parsed from package_title.
                string edition = String.Format("{0:00}-{1:00}-{2:00}-{3}",
                                               categoryId + 1, Int32.Parse(GlobalScript.Instance.selectedPackage.package_title) + 1,
                                               ttsId + 1,
                                               cw.crossword_title);

                print(edition);

                AnalyticsManager.Instance.LogCompleteCrossword(edition,
                                                               cw.totalLontongReveal,
                                                               cw.totalAdsReveal,
                                                               cw.totalLontongAnswer,
                                                               totalCharToFill);
                
                int crosswordCount = GlobalScript.Instance.categories[categoryId].package[Int32.Parse(GlobalScript.Instance.selectedPackage.package_title)].crossword.Count;
                // Finishing the last crossword of a package raises the completed-edition count and
                // stores it in PlayerPrefs before logging.
                if(ttsId == crosswordCount-1)
                {
                    AnalyticsManager.Instance.totalEditionCompleted++;
                    PlayerPrefs.SetInt(AnalyticsManager.Instance.prefTotalEditionCompleted, AnalyticsManager.Instance.totalEditionCompleted);
                    
                    AnalyticsManager.Instance.LogCompleteEdition(GlobalScript.Instance.coinCurrent);
                }
            }
            else
            {
                GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinCompleteTutor);
            }
            
            // The event completion is logged only while an event is available, but the counter
            // below rises for any event package.
            if (GlobalScript.Instance.eventAvailable &&
                GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                AnalyticsManager.Instance.LogCompleteCrosswordEvent(cw.crossword_title);
            }
            
            if(GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                GlobalScript.Instance.eventCrosswordCompleted++;
            }
        }
    }

    /// <summary>
    /// With words still unsolved, picks the next word and selects it; otherwise gives the gift,
    /// opens the complete panel, pauses music, pays the bonus and logs completion.
    /// </summary>
    public void CheckComplete(Crossword cw)
    {
        if (cw.solvedQuestion(false) < cw.totalQuestion(false))
        {
            Question currentQuestion = cw.question[selectedQuestionId];
            bool     intersectQuestionNotSolved = false;

            // First choice: the first crossing word of the current word that is unsolved and not
            // preload. Example: the current word crosses 5 and 7, with 5 solved, so 7 is chosen.
            if (currentQuestion.intersectQuestion.Count > 0)
            {
                foreach (int id in currentQuestion.intersectQuestion)
                {
                    if (!cw.question[id].isSolved && cw.question[id].is_preload == "N")
                    {
                        prevQuestionId     = selectedQuestionId;
                        cw.selectedQuestion = selectedQuestionId     = id;
                        intersectQuestionNotSolved = true;
                        break;
                    }
                }
            }

            if (!intersectQuestionNotSolved)
            {
                bool preloadInterNotSolved = false;
                // Second choice: every unsolved non-preload word crossing a solved or preload
                // word. The break leaves only the inner loop, so the last such word in the list
                // wins.
                for(int i = 0; i < cw.question.Count; i++)
                {
                    Question q       = cw.question[i];

                    if(q.intersectQuestion.Count > 0 && q.is_preload == "N" && !q.isSolved)
                    {
                        foreach(int id in cw.question[i].intersectQuestion)
                        {
                            if(cw.question[id].isSolved || cw.question[id].is_preload == "Y")
                            {
                                prevQuestionId     = selectedQuestionId;
                                cw.selectedQuestion = selectedQuestionId     = i;
                                preloadInterNotSolved = true;
                                break;
                            }
                        }
                    }
                }

                // Last choice: random indexes are drawn until one is unsolved and not preload.
                while (!preloadInterNotSolved)
                {
                    int id = Random.Range(0, cw.question.Count);
                    if (!cw.question[id].isSolved & cw.question[id].is_preload == "N")
                    {
                        preloadInterNotSolved  = true;
                        prevQuestionId      = selectedQuestionId;
                        cw.selectedQuestion  = selectedQuestionId   = id;
                    }
                }
            }

            SelectQuestion(cw.question[selectedQuestionId]);
        }
        else
        {
            // Entered once solvedQuestion reaches totalQuestion; the panel opens in its
            // "completePanelGift" stage, which CloseGiftPanel moves on.
            GlobalScript.Instance.AddGift(GlobalScript.Instance.giftComplete);
            
            completePanel.SetActive(true);
            GlobalScript.Instance.panelActive = true;
            activePanel                       = "completePanelGift";

            SoundManager.Instance.PauseBGM();

            if (!tutorialMode)
            {
                // Tutorial completion pays coinCompleteTutor instead of bonusCoinTotal and logs no
                // edition.
                GlobalScript.Instance.AddCoin(bonusCoinTotal);

                string edition = String.Format("{0:00}-{1:00}-{2:00}-{3}",
                                               categoryId + 1, Int32.Parse(GlobalScript.Instance.selectedPackage.package_title) + 1,
                                               ttsId + 1,
                                               cw.crossword_title);

                print(edition);

                AnalyticsManager.Instance.LogCompleteCrossword(edition,
                                                               cw.totalLontongReveal,
                                                               cw.totalAdsReveal,
                                                               cw.totalLontongAnswer,
                                                               totalCharToFill);
                                                               
                int crosswordCount = GlobalScript.Instance.categories[categoryId].package[Int32.Parse(GlobalScript.Instance.selectedPackage.package_title)].crossword.Count;
                if(ttsId == crosswordCount-1)
                {
                    AnalyticsManager.Instance.totalEditionCompleted++;
                    PlayerPrefs.SetInt(AnalyticsManager.Instance.prefTotalEditionCompleted, AnalyticsManager.Instance.totalEditionCompleted);
                    
                    AnalyticsManager.Instance.LogCompleteEdition(GlobalScript.Instance.coinCurrent);
                }
            }
            else
            {
                GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinCompleteTutor);
            }
            
            if (GlobalScript.Instance.eventAvailable &&
                GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                AnalyticsManager.Instance.LogCompleteCrosswordEvent(cw.crossword_title);
            }

            if(GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                GlobalScript.Instance.eventCrosswordCompleted++;
            }
        }
    }

    /// <summary>
    /// Completion branch run by GenerateCrossword when a word was auto-solved while loading. It
    /// pays and logs like CheckComplete but gives no gift, and does nothing unless every word is
    /// solved.
    /// </summary>
    public void CheckCompleteBug(Crossword cw)
    {
        print("start check complete bug");
        
        if (cw.solvedQuestion(false) == cw.totalQuestion(false))
        {
            print("complete panel " + completePanel.activeInHierarchy);
            completePanel.SetActive(true);
            print("complete panel " + completePanel.activeInHierarchy);
            GlobalScript.Instance.panelActive = true;
            activePanel                       = "completePanelGift";

            SoundManager.Instance.PauseBGM();

            if (!tutorialMode)
            {
                GlobalScript.Instance.AddCoin(bonusCoinTotal);

                string edition = String.Format("{0:00}-{1:00}-{2:00}-{3}",
                                               categoryId + 1, Int32.Parse(GlobalScript.Instance.selectedPackage.package_title) + 1,
                                               ttsId + 1,
                                               cw.crossword_title);

                print(edition);

                AnalyticsManager.Instance.LogCompleteCrossword(edition,
                                                               cw.totalLontongReveal,
                                                               cw.totalAdsReveal,
                                                               cw.totalLontongAnswer,
                                                               totalCharToFill);

                int crosswordCount = GlobalScript.Instance.categories[categoryId].package[Int32.Parse(GlobalScript.Instance.selectedPackage.package_title)].crossword.Count;
                if(ttsId == crosswordCount-1)
                {
                    AnalyticsManager.Instance.totalEditionCompleted++;
                    PlayerPrefs.SetInt(AnalyticsManager.Instance.prefTotalEditionCompleted, AnalyticsManager.Instance.totalEditionCompleted);
                    
                    AnalyticsManager.Instance.LogCompleteEdition(GlobalScript.Instance.coinCurrent);
                }
            }
            else
            {
                GlobalScript.Instance.AddCoin(GlobalScript.Instance.coinCompleteTutor);
            }
            
            if (GlobalScript.Instance.eventAvailable &&
                GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                AnalyticsManager.Instance.LogCompleteCrosswordEvent(cw.crossword_title);
            }
            
            if(GlobalScript.Instance.selectedPackage.package_id.In(GlobalScript.Instance.eventPackageId))
            {
                GlobalScript.Instance.eventCrosswordCompleted++;
            }
        }
        
        print("finish check complete bug");
    }

    /// <summary>
    /// Moves effect to pos, shows it and flies it to the coin counter over duration, destroying the
    /// object passed in when it arrives.
    /// </summary>
    public void ShowCoinEffect(GameObject effect, Vector3 pos, int value, float duration)
    {
        effect.transform.position = pos;
        effect.SetActive(true);

        effect.transform.DOMove(coinText.transform.position, duration, false).SetRelative(false).OnComplete(
                                                                       () =>
                                                                       {
                                                                           Destroy(effect.gameObject);
                                                                       });
    }

    /// <summary>
    /// Spawns value copies of effect under bonusCoinPanel, each starting on a random cell of q and
    /// flying to the coin counter. Example: value 3 and duration 0.65 make three icons arrive
    /// between 0.45 and 0.65 s.
    /// </summary>
    public void ShowCoinEffectIcon(GameObject effect, Question q, int value, float duration)
    {
        for (int i = 0; i < value; i++)
        {
            GameObject effectObject = Instantiate(effect, bonusCoinPanel, false);
            // Random.Range with int arguments excludes the maximum, so any cell of the word can be
            // picked.
            Vector3 pos = q.cells[Random.Range(0,q.cells.Count)].transform.position;
            effectObject.transform.position = pos;
            effectObject.SetActive(true);

            effectObject.transform
                        .DOMove(coinText.transform.position, duration - Random.Range(0f, 0.2f), false).SetRelative(false)
                        .OnComplete(
                                    () =>
                                    {
                                        Destroy(effectObject.gameObject);
                                    });
        }
    }

    /// <summary>
    /// Fills coinBox with totalCoin coin copies of 55x55 at random integer offsets from -50 to 49
    /// on each axis.
    /// </summary>
    public void GenerateGiftCoin(int totalCoin, GameObject coin)
    {
        for (int i = 0; i < totalCoin; i++)
        {
            GameObject coinObject = Instantiate(coin, coinBox, false);
            Vector3 pos = new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), 0);
            coinObject.GetComponent<RectTransform>().sizeDelta = new Vector2(55, 55);
            coinObject.transform.localPosition = pos;
            coinObject.SetActive(true);
        }
    }

    /// <summary>
    /// Joins the text of all cells and compares it with answer_true. On a match the word is opened,
    /// input is blocked, cells flash, the reason panel opens after the flashes, coins and analytics
    /// are recorded and the bonus coin is unlocked. On a mismatch every cell flashes red and
    /// returns to its color.
    /// </summary>
    public void CheckAnswer(Question question)
    {
        string ans = string.Empty;
        // Empty cells add nothing, so a partly filled word is shorter than the answer and fails.
        foreach (GameObject cell in question.cells)
        {
            ans += cell.GetComponentInChildren<Text>().text;
        }

        if (ans == question.answer_true)
        {
            question.openText = question.answer_true; 
            // panelActive is set before the reason panel opens, so Escape goes through activePanel
            // during the flashes too.
            GlobalScript.Instance.panelActive = true;
            
            if (mainSpineAnimation != null)
            {
                mainSpineAnimation.StartRightAnswerSequences();
            }

            // Pool buttons stop responding so nothing can be typed into a solved word.
            foreach (Transform abs in answerPanel)
            {
                AnswerBtnScript btnScript = abs.gameObject.GetComponent<AnswerBtnScript>();
                Button          btnObject = btnScript.button.GetComponent<Button>();
                btnObject.interactable = false;
            }
            
            SoundEffectsHelper.Instance.MakeCorrectSound();
            
            reasonText.text = question.reason.ToSentenceCase();

            float delay = 0f;
            foreach (GameObject cell in question.cells)
            {
                cell.GetComponent<CellScript>().isOpen = true;
                Image cellImage = cell.GetComponent<Image>();
                cellImage.DOComplete(true);
                cell.GetComponent<Image>().color = Color.white;
                cell.transform.SetAsLastSibling();
                cell.transform.DOComplete(true);
                cell.transform.DOScale(1.5f, 0.1f).SetDelay(delay);
                cell.transform.DOScale(1f, 0.1f).SetDelay(0.1f+delay);

                cellImage.DOColor(greenColor, 0.2f).SetDelay(delay).SetEase(Ease.Linear).OnComplete(()=>
                {
                    cellImage.color = cell.GetComponent<Button>().interactable ?  grayColor : Color.white;
                });

                delay += 0.05f;
            }

            delay += 0.4f;
            // Example: four cells give delay 0.2 plus 0.4, so the reason panel starts 0.6 s later,
            // and the coin icons use that same delay.
            StartCoroutine(OpenReasonPanel(delay));

            ShowCoinEffectIcon(coinEffectIcon, question, GlobalScript.Instance.coinCorrect, delay);
            
            // The icons always number coinCorrect, while the coins added follow the tutorial or
            // normal amount.
            int coinValue = tutorialMode ? GlobalScript.Instance.coinCorrectTutor : GlobalScript.Instance.coinCorrect;
            GlobalScript.Instance.AddCoin(coinValue);

            if (!tutorialMode)
            {
                AnalyticsManager.Instance.LogSolveQuestion();

                // The word is not yet marked solved here, so this holds only when another word is
                // still unsolved; the last word of a crossword never counts toward interstitials.
                if (crossword.solvedQuestion(false) < crossword.totalQuestion(false) - 1)
                {
                    GlobalScript.Instance.totalCorrectQuestion++;
                }
            }
            
            // Tutorial steps 0, 4 and 5 log their own ids on a correct answer and hide the
            // tutorial panel.
            if (tutorialMode && TutorialManager.Instance.currentSequence.In(new[] {0, 4, 5}))
            {
                switch(TutorialManager.Instance.currentSequence)
                {
                    case 0:
                    AnalyticsManager.Instance.LogTutorial(1);
                    break;

                    case 4:
                    AnalyticsManager.Instance.LogTutorial(5);
                    break;

                    case 5:
                    AnalyticsManager.Instance.LogTutorial(7);
                    break;
                }

                TutorialManager.Instance.HidePanel();
            }

            question.isSolved = true;

            if (question.hasBonus && !question.bonusClaimed)
            {
                question.bonusCoin.transform.SetAsLastSibling();
                question.bonusCoin.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                question.bonusCoin.GetComponent<Button>().interactable = true;
            }
        }
        else
        {
            if (mainSpineAnimation != null)
            {
                mainSpineAnimation.StartWrongAnswerSequences();
            }

            SoundEffectsHelper.Instance.MakeWrongSound();

            foreach (GameObject cell in question.cells)
            {
                Image cellImage = cell.GetComponent<Image>();
                // Any running flash is completed first, so the captured color is a settled one and
                // the red flash returns to it.
                cellImage.DOComplete(true);

                Color color = cell.GetComponent<Image>().color;
                cellImage.color = Color.white;

                cellImage.DOColor(redColor, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cell.GetComponent<Image>().color = color;
                });
            }
        }
    }

    /// <summary>
    /// Success bookkeeping for a word completed by a reveal: the same checks, blocking, logging,
    /// tutorial steps and bonus unlock as CheckAnswer, without animation or coins. The caller runs
    /// CorrectAnswerAnimation when this returns true.
    /// </summary>
    public bool CheckAnswerReveal(Question question)
    {
        string ans = String.Empty;
        foreach (GameObject cell in question.cells) ans += cell.GetComponentInChildren<Text>().text;

        if (ans == question.answer_true)
        {
            GlobalScript.Instance.panelActive = true;
            
            if(mainSpineAnimation != null)
            {
                mainSpineAnimation.StartRightAnswerSequences();
            }

            foreach (Transform abs in answerPanel)
            {
                AnswerBtnScript btnScript = abs.gameObject.GetComponent<AnswerBtnScript>();
                Button          btnObject = btnScript.button.GetComponent<Button>();
                btnObject.interactable = false;
            }
            
            SoundEffectsHelper.Instance.MakeCorrectSound();
            
            reasonText.text = question.reason.ToSentenceCase();

            if (!tutorialMode)
            {
                AnalyticsManager.Instance.LogSolveQuestion();

                if (crossword.solvedQuestion(false) < crossword.totalQuestion(false) - 1)
                {
                    GlobalScript.Instance.totalCorrectQuestion++;
                }
            }

            if (tutorialMode && TutorialManager.Instance.currentSequence.In(new[] {0, 4, 5}))
            {
                switch(TutorialManager.Instance.currentSequence)
                {
                    case 0:
                    AnalyticsManager.Instance.LogTutorial(1);
                    break;

                    case 4:
                    AnalyticsManager.Instance.LogTutorial(5);
                    break;

                    case 5:
                    AnalyticsManager.Instance.LogTutorial(7);
                    break;
                }

                TutorialManager.Instance.HidePanel();
            }

            question.isSolved = true;

            if(question.hasBonus && !question.bonusClaimed)
            {
                question.bonusCoin.transform.SetAsLastSibling();
                question.bonusCoin.GetComponent<Image>().color = new Color(1,1,1,1);
                question.bonusCoin.GetComponent<Button>().interactable = true;
            }

            return true;
        }

        // A mismatch returns false with no feedback, since a reveal alone is no wrong guess.
        return false;
    }

    /// <summary>
    /// The animated half of a correct answer: opens and flashes every cell in turn, opens the
    /// reason panel after the flashes and pays with flying icons.
    /// </summary>
    public void CorrectAnswerAnimation(Question question)
    {
        float delay = 0f;
        foreach (GameObject cell in question.cells)
        {
            cell.GetComponent<CellScript>().isOpen = true;
            Image cellImage = cell.GetComponent<Image>();
            cellImage.DOComplete(true);
        
            cell.GetComponent<Image>().color = Color.white;
            cell.transform.SetAsLastSibling();
            cell.transform.DOComplete(true);
            cell.transform.DOScale(1.5f, 0.1f).SetDelay(delay);
            cell.transform.DOScale(1f, 0.1f).SetDelay(0.1f+delay);

            cellImage.DOColor(greenColor, 0.2f).SetDelay(delay).SetEase(Ease.Linear).OnComplete(()=>
            {
                cellImage.color = cell.GetComponent<Button>().interactable ?  grayColor : Color.white;
            });

            delay += 0.05f;
        }

        delay += 0.4f;
        StartCoroutine(OpenReasonPanel(delay));

        ShowCoinEffectIcon(coinEffectIcon, question, GlobalScript.Instance.coinCorrect, delay);
            
        int coinValue = tutorialMode ? GlobalScript.Instance.coinCorrectTutor : GlobalScript.Instance.coinCorrect;
        GlobalScript.Instance.AddCoin(coinValue);
    }

    /// <summary>
    /// Pays a bonus pickup of 5 coins for packageCount up to 4 and 3 otherwise. It marks the owning
    /// question as claimed, flies the clicked coin and coinValue-1 pool coins to the counter, and
    /// saves.
    /// </summary>
    public void OnClick_BonusCoin(GameObject coinObject)
    {
        int coinValue = 0;

        if (packageCount <= 4)
        {
            coinValue = 5;
        }
        else
        {
            coinValue = 3;
        }

        // The question the coin was placed for holds it as its bonusCoin.
        int id = crossword.question.FindIndex(q => q.bonusCoin == coinObject);
        crossword.question[id].bonusClaimed = true;

        // Setting the parent this way keeps the coin's world position, so it starts its flight
        // from the cell it was on.
        coinObject.transform.parent = bonusCoinPanel;

        // Example: coinValue 5 sends four pool coins, scattered up to 100 units around, plus the
        // clicked coin, so five coins fly for five coins added.
        for (int i = 0;  i < coinValue-1; i++)
        {
            GameObject otherCoinObject = bonusCoinPool[i];
            Vector3 pos = coinObject.transform.localPosition + new Vector3(UnityEngine.Random.Range(-100, 100), UnityEngine.Random.Range(-100, 100), 0);
            otherCoinObject.transform.localPosition = pos;
            otherCoinObject.SetActive(true);
            otherCoinObject.transform.DOMove(coinText.transform.position, UnityEngine.Random.Range(0.2f, 0.6f), false).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f)).SetEase(Ease.InBounce).SetRelative(false).OnComplete(() =>
            {
                otherCoinObject.SetActive(false);
            });
        }

        // The clicked coin is destroyed on arrival, while pool coins are only hidden so they can
        // be reused.
        coinObject.transform.DOMove(coinText.transform.position, UnityEngine.Random.Range(0.2f, 0.6f), false).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f)).SetEase(Ease.InBounce).SetRelative(false).OnComplete(() => 
        {
            Destroy(coinObject.gameObject);
        });

        GlobalScript.Instance.AddCoin(coinValue);

        SoundEffectsHelper.Instance.MakePurchaseSound();

        SavePlayerPrefs();
    }

    public void SelectCell()
    {}

    /// <summary>
    /// Records the previous word and stores the new index in the crossword so the selection is
    /// saved, then selects it.
    /// </summary>
    public void SelectQuestion(int id)
    {
        prevQuestionId = selectedQuestionId;
        crossword.selectedQuestion = selectedQuestionId = id;

        SelectQuestion(crossword.question[id]);
    }

    /// <summary>
    /// Resets the previous word's cells, then paints the new word: first unopened cell as cursor,
    /// other unopened cells yellow, open cells of a solved or preload word dark gray. It also
    /// brings openText in line with the open cells, updates the texts, rebuilds the letter pool and
    /// sets the help buttons.
    /// </summary>
    public void SelectQuestion(Question question)
    {
        int i = 0;

        // The reset works on prevQuestionId; if that is the same word, its typed letters are
        // cleared as well.
        Question prevQuestion = crossword.question[prevQuestionId];
        foreach (GameObject cell in prevQuestion.cells)
        {
            CellScript cs = cell.GetComponent<CellScript>();
            cell.GetComponent<NicerOutline>().enabled = false;

            // Typed letters in unopened cells are thrown away on every change of word; only open
            // cells keep a letter.
            if (!cs.isOpen)
            {
                cell.GetComponentInChildren<Text>().text = String.Empty;
                cs.isFilled = false;
                cell.GetComponent<Image>().color = Color.white;
            }
            else if(cs.isOpen || prevQuestion.isSolved || prevQuestion.is_preload == "Y")
            {
                cell.GetComponent<Image>().color = grayColor;
                cell.GetComponentInChildren<Text>().color = fontColor;
            }

            // Links to pool buttons are dropped because the pool is rebuilt below.
            if (cell.GetComponent<CellScript>().answerBtn != null)
            {
                cell.GetComponent<CellScript>().answerBtn = null;
            }
        }

        // A word whose openText equals its answer is marked solved, and a solved word gets
        // answer_true as its openText.
        if (question.openText == question.answer_true && !question.isSolved)
        {
            question.isSolved = true;
        }
        if(question.isSolved && question.openText != question.answer_true)
        {
            question.openText = question.answer_true;
        }

        int j = 0;
        bool isSelected = false;

        // The overlay is moved last before the word's cells are, so those cells end above it and
        // show through in tutorial mode.
        if(tutorialMode) {
            transform.Find("overlay").SetAsLastSibling();
        }

        // Each cell is also moved last, so the active word draws above crossing words.
        foreach (GameObject cell in question.cells)
        {
            cell.transform.SetAsLastSibling();
            cell.GetComponent<NicerOutline>().enabled = true;
            CellScript cs = cell.GetComponent<CellScript>();
            cs.id = j;
            // If every cell is open, no cursor is placed and selectedCellId keeps its old value.
            if (!cs.isOpen && !isSelected)
            {
                selectedCellId = j;
                isSelected     = true;
                cell.GetComponent<Image>().color = darkYellowColor;
            }
            else if (!cs.isOpen)
            {
                cell.GetComponent<Image>().color = yellowColor;
            }
            else if (question.isSolved || question.is_preload == "Y")
            {
                cell.GetComponent<Image>().color = darkGrayColor;
                cell.GetComponentInChildren<Text>().color = Color.white;
            }

            // Cells opened by a crossing word built later in GenerateCrossword show their letter
            // only after this step writes it into openText.
            if (cs.isOpen && question.openText[j] != question.answer_true[j])
            {
                question.openText = question.openText.EditCharAt(question.answer_true[j].ToString(), j);
            }

            j++;
        }

        // The sentence-cased text is stored back into the question as well as shown.
        question.question_text = question.question_text.ToSentenceCase();

        questionText.text = question.question_text;

        if (question.is_preload == "Y")
        {
            reasonText2.text = question.answer_true;
        }
        else
        {
            reasonText2.text = question.reason.ToSentenceCase();
        }

        // Text for the solve panel: the question in lower case, a line break, then the answer in
        // upper case.
        answer.text      = question.question_text.ToLower() + "\n" + question.answer_true.ToUpper();

        // Destroy takes effect at the end of the frame, so during this frame answerPanel still
        // holds the old buttons alongside the new ones.
        foreach (Transform child in answerPanel)
        {
            Destroy(child.gameObject);
        }

        // Solved and preload words get no letter pool and show their reason text instead.
        if (!question.isSolved && question.is_preload == "N")
        {
            ShowAnswerButton();
        }

        reasonText2.gameObject.SetActive(question.isSolved || question.is_preload == "Y");

        // Reveal, delete and ask-share appear only for an open puzzle word; share appears only for
        // a solved or preload word.
        revealButton.SetActive(!question.isSolved && question.is_preload != "Y");
        deleteButton.SetActive(!question.isSolved && question.is_preload != "Y");

        shareAskButton.SetActive(!question.isSolved && question.is_preload != "Y");
        shareButton.SetActive(question.isSolved || question.is_preload == "Y");

        CloseHelpConfirmPanel();
    }

    /// <summary>
    /// Saves, and if the app quits while the reason panel is up, pays the completion reward that
    /// closing the panel would have led to through CheckComplete.
    /// </summary>
    private void OnApplicationQuit()
    {
        SavePlayerPrefs();
        if (GlobalScript.Instance.panelActive && activePanel == "reasonPanel")
        {
            CheckCompleteOnForceClose(crossword);
        }
    }

    /// <summary>
    /// Saves whenever the app loses focus.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            SavePlayerPrefs();
        }
    }

    /// <summary>
    /// Escape closes whatever panel activePanel names, or with no panel active in tutorial mode
    /// shows the exit prompt while PlayerPrefs "firstPlay" is 0, which is also what an absent key
    /// returns.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (GlobalScript.Instance.panelActive)
            {
                switch (activePanel)
                {
                    case "reasonPanel":
                        CloseReasonPanel();
                        break;

                    case "solvePanel":
                        CloseSolvePanel();
                        break;

                    // On the complete panel Escape loads "SelectLevel", first setting showRate
                    // when this was the last crossword of the package found through packageId.
                    case "completePanel":
                        GlobalScript.Instance.panelActive = false;
                        int crosswordIdLocal = GlobalScript.Instance.crosswordId;
                        int crosswordCount =
                        GlobalScript.Instance.categories[categoryId].package[packageId].crossword.Count;
                        if(crosswordIdLocal >= crosswordCount-1)
                        {
                            GlobalScript.Instance.showRate = true;
                        }
                        
                        SceneManager.LoadScene("SelectLevel");
                        break;

                    // Both the skipped and the unavailable or failed ad states close the same
                    // warning panel.
                    case "videoAdsSkipped":
                    case "videoAdsUnavailable":
                        CloseAdsWarningPanel();
                        break;

                    case "coinEmpty":
                    CloseCoinWarningPanel();
                    break;

                    case "tutorial":
                    CloseTutorialWarningPanel();
                    break;
                }
            }
            else
            {
                if(tutorialMode)
                {
                    if(PlayerPrefs.GetInt("firstPlay") == 0)
                    {
                        ShowTutorialWarningPanel();
                    }
                }
            }
        }
    }
}
