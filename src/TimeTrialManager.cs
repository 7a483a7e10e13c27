/*
 * Runs a timed word-guessing round in which the player fills the cells of one answer at a time by
 * tapping scrambled letter buttons, and turns the round's score into checkpoint rewards. Start
 * gathers and shuffles questions from the shared GlobalScript data. ShowQuestion then builds
 * answer cells under this object, and ShowAnswerButton builds the letter buttons. FillAnswer,
 * Backspace and the paid helps edit those cells and hand off to CheckAnswer, which calls
 * NextQuestion to score and advance. Update counts down the clock while gameState is play; when
 * time runs out it offers an extension before ShowCompletePanel claims rewards, grants currency
 * and saves the event to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Random = UnityEngine.Random;

public class TimeTrialManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start, so it stays null for any code that reads it before this component has
	/// started.
	/// </summary>
	public static TimeTrialManager Instance;

	/// <summary>
	/// play lets Update run the clock, and pause freezes it during animations. over marks the
	/// timeout as handled, so Update reacts to it only once.
	/// </summary>
	public GameState gameState;
	public TimeTrialEvent ttEvent;
	public List<Question> questions;
	public Question currentQuestion;
	/// <summary>
	/// Question ids in this array are left out of the pool that Start builds.
	/// </summary>
	public int[] excludedQuestions;
	public int categoryId;
	public int packageId;
	/// <summary>
	/// Index into the shuffled questions list, not a question_id. NextQuestion and SkipQuestion
	/// wrap it back to 0 after the last question.
	/// </summary>
	public int currentQuestionId;
	/// <summary>
	/// Number of questions taken from the first event package. RandomizeList draws its opening
	/// question from indices at or after this value. It is assigned only on Start's special-event
	/// path.
	/// </summary>
	public int totalQuestionPackage1;
	/// <summary>
	/// Index of the answer cell that the next tapped letter fills; it is highlighted in
	/// yellowColor.
	/// </summary>
	public int selectedCellId;
	/// <summary>
	/// Index of the free hint letter that ShowQuestion opens at the start of each question.
	/// </summary>
	public int hintPos;
	public int solveCoinCost;
	/// <summary>
	/// Sum of rewardPoints for checkpoints reached in ShowCompletePanel whose reward had already
	/// been claimed.
	/// </summary>
	public int refreshCollect;
	/// <summary>
	/// Set in ShowCompletePanel when the third checkpoint was already claimed and the refresh offer
	/// has not been suggested today. The refresh panel is then shown and the interstitial ad is
	/// not.
	/// </summary>
	public bool showRefresh;
	public ScrollRect scrollRect;
	public GameObject ttsButton;
	public Text questionText;
	public Text solveCointText;
	public Transform answerPanel;
	public AnswerBtnScript answerButton;
	public SolmeLioSpine mainSpineAnimation;
	public SolmeLioSpine completeSpineAnimation;
	public SolmeLioSpine confettiSpineAnimation;

	[Space(5)]
	[Header("Timer")]
	[Space(5)]
	public Image timerRadial;
	public Text timerText;
	/// <summary>
	/// Starting length of the clock, copied from timerCounter at the end of Start. The radial fill
	/// is timerCounter divided by this value.
	/// </summary>
	public float totalTimer;
	public int revealCost = 3;
	public int skipCost = 8;

	/// <summary>
	/// Seconds left. Update subtracts frame time from it while gameState is play, and each
	/// extension adds 10.
	/// </summary>
	public float timerCounter = 60;

	[Space(5)]
	[Header("Help Stuffs")]
	[Space(5)]
	public bool alreadyExtend;
	public Image helpSkipIcon;
	public Text helpSkipText;
	public Text helpExtendText;
	/// <summary>
	/// The extension offer panel last opened by ShowExtendOfferPanelA or B. ShowPanel, ClosePanel
	/// and Update's Escape handling all act on it.
	/// </summary>
	public GameObject customPanel;
	public GameObject extendOfferPanelA;
	public GameObject extendOfferPanelB;
	public GameObject helpRevealButton;
	/// <summary>
	/// overlayImage and panel are cached from customPanel by ShowExtendOfferPanelA or B. ShowPanel
	/// and ClosePanel animate them, so one of those two methods must run first.
	/// </summary>
	Image overlayImage;
	Transform panel;

	[Space(5)]
	[Header("Score & Reward")]
	[Space(5)]
	public Text scoreText;
	public Text[] checkPointScoreTexts;
	public Text[] rewardPointTexts;
	public int score;
	/// <summary>
	/// Scores at which each reward tier is reached, in rising order. Index j matches
	/// ttEvent.rewards[j] and checkOverlays[j].
	/// </summary>
	public int[] checkPointScores;
	/// <summary>
	/// Points for each tier, added to refreshCollect when a reached tier had already been claimed.
	/// </summary>
	public int[] rewardPoints;
	public Image scoreBar;
	public Image[] rewardImages;
	public GameObject scorePanel;
	public GameObject[] rewardObjects;
	public GameObject[] checkOverlays;

	public Sprite bedug;
	public Sprite ketupat;

	[Space(5)]
	[Header("Color Setting")]
	[Space(5)]
	public Color greenColor = new Color(0.5f, 1f, 0f);
	public Color redColor = new Color(1f, 0f, 0f);
	public Color yellowColor = new Color(1f, 1f, 0.5f);
	public Color darkYellowColor = new Color(1f, 0.75f, 0f);
	public Color grayColor = new Color(0.75f, 0.75f, 0.75f);

	[Space(5)]
	[Header("Panel TTS Complete")]
	[Space(5)]
	public GameObject completePanel;
	/// <summary>
	/// True only for event 10 while events are available. Sirup rewards are then doubled, both in
	/// the SetRewardObjects preview and in GenerateGift.
	/// </summary>
	public bool isDoubleSyrup;
	public GameObject[] bonusCoinObjects;
	public Text[] bonusCoinTexts;
	public Text congratsText;
	public Text headerText;
	public GameObject hadiahText;
	public GameObject coinText;
	public GameObject coinEffectText;
	public GameObject giftIcon;
	public GameObject giftPanel;
	public GameObject giftSpine;
	/// <summary>
	/// Parents for the gift icons made by GenerateGift, one box per entry in rewards and in the
	/// same order. CloseGiftPanel flies each box's icons to the matching bonusCoinObjects entry.
	/// </summary>
	public Transform[] coinBox;
	/// <summary>
	/// Currency totals granted this round, one entry per currency, merged by GenerateGift.
	/// </summary>
	public List<TTReward> rewards;
	public Color darkGrayColor;
	public Color fontColor;

	[Space(5)]
	[Header("Ads Stuffs")]
	[Space(5)]
	public GameObject videoAdsWarningPanel;
	public GameObject videoAdButton;
	public GameObject adsOkButton;
	public Text videoAdsStatusText;

	public bool isVideoAds;
	/// <summary>
	/// String key naming the panel on screen. ShowPanel and ShowAdsWarningPanel set it, and
	/// Update's Escape handling switches on it.
	/// </summary>
	public string activePanel;
	public PanelStatus activePanelEnum;

	void Start ()
	{
		Instance = this;
		solveCointText.text = solveCoinCost.ToString();
		// The syrup bonus applies only while events are available and the selected event id is 10.
		isDoubleSyrup = GlobalScript.Instance.eventAvailable && GlobalScript.Instance.timeTrialEventId == 10;
		ttEvent = GlobalScript.Instance.selectedTimeTrialEvent;
		categoryId = GlobalScript.Instance.timeTrialEventId;
		// Special events index their gift-claim data by the checkpoint package. Regular events
		// always use package 2.
		packageId = ttEvent.isSpecial ? ttEvent.checkPointPackageId : 2;
		questions = new List<Question>();

		if (ttEvent.isSpecial)
		{
			// Special events draw from every event package up to and including the checkpoint
			// package. A question is kept only when it is not preloaded, its answer has at most 10
			// letters and its id is not excluded. Its scrambled letters are made once, here.
			for (var i = 0; i <= ttEvent.checkPointPackageId; i++)
			{
				foreach (var crossword in GlobalScript.Instance.eventPackages[i].crossword)
				{
					foreach (var question in crossword.question)
					{
						if (question.is_preload != "Y" && question.answer_true.Length <= 10 && !question.question_id.In(excludedQuestions))
						{
							question.answerChars = RandomAnswer (question);
							questions.Add(question);
						}
					}
				}

				// After package 0 the count marks where package 0's questions end in the list,
				// which RandomizeList relies on.
				if (i == 0)
				{
					totalQuestionPackage1 = questions.Count;
				}
			}
		} else
		{
			var isBreak = false;
			
			// Regular events walk categories and packages in stored order, keeping packages up to
			// the checkpoint package id, or every package for event 6. The first package past the
			// checkpoint stops both loops, so later categories are not read.
			foreach (var category in GlobalScript.Instance.categories)
			{
				foreach (var package in category.package)
				{
					if (package.package_id <= ttEvent.checkPointPackageId || ttEvent.id == 6)
					{
						foreach (var crossword in package.crossword)
						{
							foreach (var question in crossword.question)
							{
								if (question.is_preload != "Y" && question.answer_true.Length <= 10 && !question.question_id.In(excludedQuestions))
								{
									question.answerChars = RandomAnswer (question);
									questions.Add(question);
								}
							}
						}
					} else
					{
						isBreak = true;
						break;
					}
				}

				if (isBreak)
				{
					break;
				}
			}
			
			// Events with an id above 1 get a 60-second clock; the others keep the serialized
			// value.
			if (ttEvent.id > 1)
			{
				timerCounter = 60;
			}
		}

		scoreText.text = score.ToString();

		// The list is shuffled before question 0 is shown, so rounds start differently.
		RandomizeList();

		ShowQuestion(currentQuestionId);

		SetRewardObjects();

		if (mainSpineAnimation != null)
        {
            mainSpineAnimation.InitiateIdleSequences();
        }

		// Set after ShowQuestion, which left the state at pause, so the first question's clock
		// runs from the first frame instead of waiting for the button animation.
		gameState = GameState.play;
		helpSkipText.text = GlobalScript.Instance.totalHelpSkip.ToString();
		var notAvailableColor = new Color(1, 1, 1, 0.5f);
		// Half-transparent white marks the skip help as used up.
		var skipColor = GlobalScript.Instance.totalHelpSkip > 0 ? Color.white : notAvailableColor;
		helpSkipText.color = helpSkipIcon.color = skipColor;
		helpExtendText.text = GlobalScript.Instance.totalHelpExtend.ToString();

		// Special events are logged with -99 in place of their id, here and in every help
		// analytics call.
		AnalyticsManager.Instance.LogTimeTrialSkipUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "play");

		// The booster-userbase event is logged only the first time: the PlayerPrefs flag is 0
		// until then and 1 afterwards.
		if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstPlayTimeTrial) == 0)
		{
			AnalyticsManager.Instance.LogTimeTrialBoosterUserbase("play");
			PlayerPrefs.SetInt(AnalyticsManager.Instance.prefFirstPlayTimeTrial, 1);
		}
		
		// Captured last, once the clock length is settled, as the full scale for the radial timer.
		totalTimer = timerCounter;
	}

	void SetRewardObjects ()
	{
		// Forces the layout so the bar's rect width is current before positions are derived from
		// it.
		Canvas.ForceUpdateCanvases();

		var panjang = scoreBar.GetComponentInParent<RectTransform>().rect.width;
		var posAwal = scoreBar.transform.parent.localPosition.x - panjang/2;

		print("panjang bar " + panjang);
		print("pos x awal " + posAwal);

		for (var i = 0; i < rewardObjects.Length; i++)
		{
			// Each reward marker sits at the end of one third of the bar, measured from its left
			// edge. Example: a width of 600 with the parent at x 0 gives a left edge of -300 and
			// markers at -100, 100 and 300.
			var posX = posAwal + (panjang / 3) * (i + 1);
			print("pos reward " + i + " = " + posX);
			rewardObjects[i].transform.SetLocalPositionX(posX);
		}

		for (var i = 0; i < rewardImages.Length; i++)
		{
			// Reward icons, claimed overlays and values all index ttEvent.rewards in the same
			// order as their UI arrays.
			rewardImages[i].sprite = GlobalScript.Instance.currencySprites [(int)ttEvent.rewards [i].currency];
		}

		for (var i = 0; i < checkOverlays.Length; i++)
		{
			var isClaimed = ttEvent.rewards[i].isClaimed;
			checkOverlays[i].SetActive(isClaimed);
		}

		for (var i = 0; i < checkPointScoreTexts.Length; i++)
		{
			checkPointScoreTexts[i].text = checkPointScores [i] + " soal";
		}
			
		for (var i = 0; i < rewardPointTexts.Length; i++)
		{
			var p = ttEvent.rewards[i].total;
			if (isDoubleSyrup)
			{
				if (ttEvent.rewards[i].currency == Currency.sirup)
				{
					p *= 2;
				}
			}
			// Previews the hat bonus the way GenerateGift grants it. An effect applies when its
			// currency matches and its tier is this one or 3, and tier 3 counts for every tier. A
			// max of 0 means no daily cap. Unlike GenerateGift, this only resets a stale daily
			// total and never adds to it.
			var currentHat = WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId];
			foreach (var effect in currentHat.effects)
			{
				if (ttEvent.rewards[i].currency == effect.currency)
				{
					if (i == effect.tier || effect.tier == 3)
					{
						if (effect.lastEffectUseDate.Date != DateTime.Now.Date)
						{
							effect.totalToday = 0;
						}
								
						if (effect.max == 0 || effect.totalToday < effect.max)
						{
							p += effect.value;
						}
					}
				}
			}
			// The hat is stored back and saved, which keeps any daily reset made above.
			WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId] = currentHat;
			WardrobeManager.Instance.SavePlayerPrefs();

			rewardPointTexts [i].text = p.ToString();
		}
	}

	[ContextMenu ("RandomizeList")]
	public void RandomizeList ()
	{
		// With a nonzero packageId, a random question from index totalQuestionPackage1 to the end
		// is swapped into slot 0. Example: 30 package-0 questions in a list of 50 puts one of
		// indices 30 to 49 first.
		if (packageId > 0)
		{
			var rand = Random.Range(totalQuestionPackage1, questions.Count);
			var q = questions [0];
			questions [0] = questions [rand];
			questions [rand] = q;
		}
		
		// Fisher-Yates shuffle of the rest. Slot 0 is skipped so the chosen opener stays, except
		// when packageId is 0 and the whole list is shuffled. Integer Random.Range excludes its
		// upper bound, so randomIndex stays within i to Count-1.
		for (var i = 0; i < questions.Count; i++)
		{
			if (i > 0 || packageId == 0)
			{
				var temp = questions [i];
				var randomIndex = Random.Range (i, questions.Count);
				questions [i] = questions [randomIndex];
				questions [randomIndex] = temp;
			}
		}
	}

	void Update ()
	{
		// Keeps the global panel flag set for as long as an offer panel is visible.
		if (customPanel != null && customPanel.activeInHierarchy && !GlobalScript.Instance.panelActive)
		{
			GlobalScript.Instance.panelActive = true;
		}

		// Escape closes the purchase panel first. Otherwise it acts on the offer or ad warning
		// named by activePanel. Closing an ad warning sets the key back to extendOffer, so the
		// next Escape declines the offer.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (IapManager.Instance.iapPanel.activeInHierarchy)
			{
				IapManager.Instance.ClosePanel();
				GlobalScript.Instance.panelActive = true;
			}
			else if (customPanel != null && customPanel.activeInHierarchy && GlobalScript.Instance.panelActive)
			{
				switch (activePanel)
				{
					case "extendOffer":
						DeclineExtend();
						break;
					
					case "videoAdsSkipped":
					case "videoAdsUnavailable":
						CloseAdsWarningPanel();
						activePanel = "extendOffer";
						break;
					
					default:
						break;
				}
			}
		}
		
		// The clock ticks only while at least one frame's time is left; otherwise it counts as
		// expired. Example: 0.01 s left with a 0.016 s frame ends the round and clamps the display
		// to 0.
		if (timerCounter >= Time.deltaTime)
		{
			if (gameState == GameState.play)
			{	
				timerCounter -= Time.deltaTime;
				timerText.text = Mathf.CeilToInt (timerCounter).ToString ();
				timerRadial.fillAmount = timerCounter / totalTimer;
			}
		}
		else
		{
			// The over state makes this branch run once per timeout. If no extension has been used
			// yet the offer panel opens; after one has been used, the round ends.
			if (gameState != GameState.over)
			{
				timerCounter = 0;
				timerText.text = "0";
				timerRadial.fillAmount = 0;
				gameState = GameState.over;

				if (!alreadyExtend)
				{
					ShowExtendOfferPanelA();
				}
				else
				{
					StartCoroutine(ShowCompletePanel());
				}
			}
		}

		// Below 10 seconds the radial turns red.
		if (timerCounter < 10)
		{
			timerRadial.color = new Color(0.7f, 0.13f, 0.13f);
		}
	}

	void ShowQuestion (int id)
	{
		questionText.text = questions [id].question_text.ToSentenceCase();

		// Answer cells are children of this object, so the old cells are destroyed before new ones
		// are built.
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
		
		selectedCellId = 0;
		var counter = 0;
		var delay = 0f;

		// Pauses the clock while the cells and buttons animate in; ShowAnswerButton restarts it.
		gameState = GameState.pause;

		questions [id].cells = new List<GameObject> ();
		var isFound = false;
		// Picks a random position of the true answer whose letter is in the scrambled answer, and
		// shows that letter as a free hint.
		while (!isFound)
		{
			var rand = Random.Range (0, questions [id].answer_straight.Length);
			if (rand < questions [id].answer_true.Length)
				if (questions [id].answer_straight.IndexOf (questions [id].answer_true [rand]) >= 0)
				{
					isFound = true;
					hintPos = rand;
				}
		}
		// The first cell to fill is 0, or 1 when the hint sits at 0.
		for (var i = 0; i < questions [id].answer_true.Length; i++)
		{
			if (i != hintPos)
			{
				selectedCellId = i;
				break;
			}
		}

		// One cell per answer letter, each popping in 0.1 s after the previous one. The hint cell
		// shows its letter in gray and counts as open and filled, so FillAnswer skips it and
		// Backspace never clears it.
		foreach (var c in questions [id].answer_true)
		{
			var btn = Instantiate(ttsButton, transform, false);
			btn.transform.DOScale (Vector3.zero, 0.2f).SetDelay (delay).From ().SetEase (Ease.OutBack);
			if (counter == hintPos)
			{
				btn.GetComponent<Image> ().color = grayColor;
				btn.GetComponentInChildren<Text> ().text = c.ToString ();
				btn.GetComponent<CellScript>().isOpen = true;
				btn.GetComponent<CellScript>().isFilled = true;
			}
			else if (counter == selectedCellId)
			{
				btn.GetComponent<Image> ().color = yellowColor;
			}
			questions [id].cells.Add (btn);
			delay += 0.1f;
			btn.GetComponent<CellScript> ().id = counter;
			btn.GetComponent<NicerOutline>().enabled = true;			
			counter++;
		}
		
		ShowAnswerButton(id);
	}

	void PlayTimer ()
	{
		gameState = GameState.play;
	}

	public void ShowAnswerButton (int qId)
	{
		// Pauses the clock until the last button has animated in; PlayTimer is invoked after the
		// total delay.
		gameState = GameState.pause;

		foreach (Transform child in answerPanel)
		{
			Destroy(child.gameObject);
		}			

		var layout = answerPanel.gameObject.GetComponent<GridLayoutGroup>();
		var panjang = answerPanel.GetComponent<RectTransform>().sizeDelta.x;

		var answerChars = questions [qId].answerChars;
		var counter = 0;
		var delay = 0f;

		// More than 6 letters set the grid's constraint count to 2 instead of 1.
		if (answerChars.Length > 6)
		{
			layout.constraintCount = 2;
		}
		else
		{
			layout.constraintCount = 1;
		}

		foreach (var c in answerChars)
		{
			var button = Instantiate(answerButton, answerPanel, false);
			button.gameObject.GetComponentInChildren<Text>().text = c.ToString();
			button.id = counter;
			counter++;

			// A "*" marks a letter already used by RevealLetter. It is drawn as an empty filler
			// and counted as selected, so it cannot be picked again.
			if (c.ToString() != "*")
			{
				button.button.transform.DOScale (Vector3.zero, 0.2f).SetDelay (delay).From ().SetEase (Ease.OutBack);
				button.filler.transform.localScale = Vector3.zero;
			}
			else
			{
				button.button.transform.localScale = Vector3.zero;
				button.filler.transform.DOScale(Vector3.zero, 0.2f).SetDelay(delay).From().SetEase(Ease.OutBack);
				button.GetComponent<AnswerBtnScript>().isSelected = true;
			}

			delay += 0.05f;
		}

		// If the panel grew while the buttons were added, the smaller cell size is used.
		if (panjang < answerPanel.GetComponent<RectTransform>().sizeDelta.x)
		{
			layout.cellSize = new Vector2(65, 75);
		}
		else
		{
			layout.cellSize = new Vector2(75, 85);
		}

		// Example: 8 buttons add up to a 0.4 s delay before the clock resumes.
		Invoke("PlayTimer", delay);
	}

	public string RandomAnswer (Question q)
	{
		var straight = q.answer_straight;
		var trueAnswer = q.answer_true;

		// Removes one copy of each answer letter from answer_straight, leaving only the extra
		// decoy letters. Example: straight TACXY with answer CAT leaves XY.
		for (var i = 0; i < trueAnswer.Length; i++)
		{
			for (var j = 0; j < straight.Length; j++)
			{
				if (straight [j] == trueAnswer [i])
				{
					straight = straight.Remove (j, 1);
					break;
				}
			}
		}

		// The whole answer is appended, so the pool holds every answer letter even if
		// answer_straight lacked some. The combined letters are then shuffled.
		var total = (straight + trueAnswer).ToCharArray ();

		for (var i = 0; i < total.Length; i++)
		{
			var temp = total [i];
			var randomIndex = Random.Range (i, total.Length);
			total [i] = total [randomIndex];
			total [randomIndex] = temp;
		}

		var final = new string (total);

		// An odd count gets one random letter repeated, so the result length is always even.
		// Example: 7 letters become 8.
		if (total.Length % 2 != 0)
		{
			final += total [Random.Range (0, total.Length)];	
		}
		
		print("random answer cek huruf yg udah kebuka");
		print(q.openText);

		return final;
	}

	/// <summary>
	/// Overload for callers that hold the button's GameObject rather than its script.
	/// </summary>
	public void FillAnswer (char c, int id, GameObject btn)
	{
		FillAnswer(c, id, btn.GetComponent<AnswerBtnScript>());
	}

	public void FillAnswer (char c, int id, AnswerBtnScript btn)
	{
		var cell = questions [currentQuestionId].cells [selectedCellId];
		var cellText = cell.GetComponentInChildren<Text> ();
		cellText.text = c.ToString ();

		// Finishing earlier tweens first keeps fast repeated taps from stacking scale animations.
		cellText.transform.DOComplete (true);
		cellText.transform.DOScale (0f, 0.1f).From ().SetEase (Ease.OutBack);

		// Overwriting a filled cell returns that cell's previous letter button to the panel.
		if (cell.GetComponent<CellScript> ().isFilled)
		{	
			cell.GetComponent<CellScript> ().answerBtn.GetComponent<AnswerBtnScript> ().UnselectButton ();
		}

		// The cell and the button keep references to each other, so UnfillAnswer and RevealLetter
		// can release the button later.
		cell.GetComponent<CellScript> ().answerBtnId = id;
		cell.GetComponent<CellScript> ().answerBtn = btn;
		cell.GetComponent<CellScript> ().isFilled = true;
		btn.GetComponent<AnswerBtnScript> ().filledCell = cell;

		var cells = questions [currentQuestionId].cells;
		// Filling the last cell always triggers the check. Otherwise the selection moves forward
		// to the next cell that is neither open nor filled. Example: with 5 cells and the hint at
		// 2, filling cell 1 selects cell 3.
		if (selectedCellId == cells.Count - 1)
		{
			CheckAnswer (questions [currentQuestionId]);
		}
		else
		{
			var isNotFound = true;
			for (var i = selectedCellId + 1; i < cells.Count; i++)
			{
				if (!cells [i].GetComponent<CellScript> ().isOpen && !cells [i].GetComponent<CellScript> ().isFilled)
				{
					cells [selectedCellId].GetComponent<Image> ().color = Color.white;
					selectedCellId = i;
					cells [selectedCellId].GetComponent<Image> ().color = yellowColor;
					isNotFound = false;
					break;
				}
			}

			// With no empty cell ahead, the check runs even if an earlier cell is still empty.
			// Empty cells add no text, so such an answer is too short to match.
			if (isNotFound)
			{
				CheckAnswer (questions [currentQuestionId]);
			}
		}
	}

	public void UnfillAnswer (GameObject cell)
	{
		print("hapus gan");
		var cellText = cell.GetComponentInChildren<Text> ();
		var cellScript = cell.GetComponent<CellScript> ();

		// Gives the cell's letter button back to the panel before the cell drops its reference.
		if (cellScript.answerBtn != null)
		{
			var answerBtn = cellScript.answerBtn.GetComponent<AnswerBtnScript> ();
			answerBtn.UnselectButton ();
		}
		
		print("fill false");
		cellScript.isFilled = false;
		// Open cells keep their letter. Other cells shrink their text away, then restore its scale
		// for reuse.
		if (!cellScript.isOpen)
		{
			print("hapus text");
			cellText.transform.DOScale (0, 0.2f).SetEase (Ease.InBack).OnComplete (() =>
			{
				cellText.text = string.Empty;
				cellText.transform.localScale = Vector3.one;
			});
		}

		cellScript.isFilled = false;
		cellScript.answerBtn = null;		
		var cells = questions [currentQuestionId].cells;
		// Clearing a cell before the selection moves the selection back to it, so the next letter
		// fills the earliest gap.
		if (cellScript.id < selectedCellId)
		{
			cells [selectedCellId].GetComponent<Image> ().color = Color.white;		
			selectedCellId = cellScript.id;
			cells [selectedCellId].GetComponent<Image> ().color = yellowColor;
		}
	}

	public void Backspace (Transform image)
	{
		SoundEffectsHelper.Instance.MakeBackSpaceSound();
		// Press feedback: the image shrinks to 0.8 and returns to full size over 0.2 s.
		image.DOScale(.8f, .1f);
		image.DOScale(1f, .1f).SetDelay(.1f);

		var cell = questions [currentQuestionId].cells [selectedCellId];
		var cellText = cell.GetComponentInChildren<Text> ();

		// A selected cell holding a letter of its own is cleared in place.
		if (cellText.text != string.Empty && !cell.GetComponent<CellScript> ().isOpen)
		{
			UnfillAnswer (cell);
			return;
		}

		// Otherwise it searches backward for the nearest filled cell that is not open, selects it
		// and recurses, and the recursive call clears it. Example: if cell 3 is selected and empty
		// and cell 2 is filled, cell 2 is selected and cleared. Nothing happens when no such cell
		// exists.
		if (selectedCellId > 0)
		{
			for (var i = selectedCellId; i >= 0; i--)
			{
				cell = questions [currentQuestionId].cells [i];
				cellText = cell.GetComponentInChildren<Text> ();
				if (cellText.text != string.Empty && !cell.GetComponent<CellScript> ().isOpen)
				{
					questions [currentQuestionId].cells [selectedCellId].GetComponent<Image> ().color = Color.white;
					selectedCellId = i;
					questions [currentQuestionId].cells [selectedCellId].GetComponent<Image> ().color = yellowColor;
					Backspace (image);
					break;
				}
			}
		}
	}

	public void SolveQuestion()
	{
		// Reached from OnClick_PayHelp's skip case; plays the help animation, then fills in the
		// current question.
		if (mainSpineAnimation != null)
		{
			mainSpineAnimation.StartHelpSequences();
		}

		SolveQuestion(questions[currentQuestionId]);
	}

	public void SolveQuestion (Question question)
	{
		var counter = 0;
		var delay = 0f;
		
		gameState = GameState.pause;
		
		SoundEffectsHelper.Instance.MakeCorrectSound();

		// Writes each answer letter into its cell, marks the cell open and flashes it green with a
		// 0.05 s stagger. Each cell then settles to gray or white depending on whether its Button
		// is interactable.
		foreach (var cell in question.cells)
		{
			cell.GetComponentInChildren<Text> ().text = question.answer_true [counter].ToString ();
			cell.GetComponentInChildren<Text> ().transform.DOScale (0, 0.2f).SetEase (Ease.OutBack).From ();
			cell.GetComponent<CellScript> ().isOpen = true;

			cell.GetComponent<Image> ().color = Color.white;
			cell.transform.SetAsLastSibling ();
			cell.transform.DOComplete (true);
			cell.transform.DOScale(1.5f, 0.1f).SetDelay (delay);
			cell.transform.DOScale(1f, 0.1f).SetDelay (.1f + delay);

			var cellImage = cell.GetComponent<Image>();
			cellImage.DOComplete(true);
			cellImage.DOColor(greenColor, 0.2f).SetDelay(delay).SetEase(Ease.Linear).OnComplete(() =>
			{
				cellImage.color = cell.GetComponent<Button>().interactable ? grayColor : Color.white;
			});
			
			counter++;
			delay += 0.05f;
		}

		// NextQuestion runs after the last flash. Example: 5 cells give 0.25 s of stagger plus 0.2
		// s, so 0.45 s. A solved question scores like a correct answer.
		delay += 0.2f;
		Invoke ("NextQuestion", delay);
		return;
	}

	public void NextQuestion ()
	{
		score++;
		scoreText.text = score.ToString ();
		// The bar is full at 6 points; a score of 3 fills it halfway. When the fill ends, the
		// checkpoint whose score equals the new score shows its check overlay.
		scoreBar.DOFillAmount ((score/6f), 0.2f).OnComplete (() =>
		{
			for (var i = 0; i < checkPointScores.Length; i++)
			{
				if (score == checkPointScores [i])
				{
					checkOverlays [i].SetActive (true);
				}
			}
		});

		// Past the last question the index wraps to the start, so questions repeat in the same
		// shuffled order.
		if (currentQuestionId < questions.Count - 1)
		{
			currentQuestionId++;
		} else
		{
			currentQuestionId = 0;
		}
		
		ShowQuestion (currentQuestionId);
	}

	/// <summary>
	/// Advances the same way as NextQuestion but adds no score.
	/// </summary>
	public void SkipQuestion ()
	{
		if (currentQuestionId < questions.Count - 1)
		{
			currentQuestionId++;
		} else
		{
			currentQuestionId = 0;
		}
		
		ShowQuestion (currentQuestionId);
	}

	public void CheckAnswer (Question question)
	{
		var openString = string.Empty;

		// Joins the cell texts in order; empty cells add nothing.
		foreach (var cell in question.cells)
		{
			openString += cell.GetComponentInChildren<Text> ().text;
		}

		if (openString == question.answer_true)
		{
			// Pausing stops the clock during the celebration. The next ShowQuestion, through
			// ShowAnswerButton, restarts it.
			gameState = GameState.pause;
			question.openText = question.answer_true;
			if (mainSpineAnimation != null)
			{
				mainSpineAnimation.StartRightAnswerSequences();
			}
			// Letter buttons are disabled so that no further tap can change the solved cells.
			foreach (Transform child in answerPanel)
			{
				var abs = child.gameObject.GetComponent<AnswerBtnScript> ();
				var btn = abs.button.GetComponent<Button> ();
				btn.interactable = false;
			}

			SoundEffectsHelper.Instance.MakeCorrectSound();
			var delay = 0f;

			// DOComplete ends any running tween first, so color and scale start from settled
			// values.
			foreach (var cell in question.cells)
			{
				cell.GetComponent<CellScript> ().isOpen = true;
				var cellImage = cell.GetComponent<Image> ();
				cellImage.DOComplete (true);
				cellImage.color = Color.white;
				cell.transform.SetAsLastSibling ();
				cell.transform.DOComplete (true);
				cell.transform.DOScale (1.5f, 0.1f).SetDelay (delay);
				cell.transform.DOScale (1f, 0.1f).SetDelay (.1f + delay);
				cellImage.DOColor (greenColor, 0.2f).SetDelay (delay).SetEase(Ease.Linear).OnComplete(() =>
				{
					cellImage.color = cell.GetComponent<Button>().interactable ? grayColor : Color.white;
				});
				delay += 0.05f;
			}

			delay += 0.2f;

			Invoke ("NextQuestion", delay);
		} else
		{
			if (mainSpineAnimation != null)
            {
                mainSpineAnimation.StartWrongAnswerSequences();
            }
			
			SoundEffectsHelper.Instance.MakeWrongSound();
			
			// On a mismatch each cell flashes red and then returns to the color it had. That color
			// is read after the cell's running tweens finish, so a half-done color is not
			// restored. Cells keep their letters.
			foreach (var cell in question.cells)
			{
				var cellImage = cell.GetComponent<Image> ();
				cellImage.DOComplete (true);
				var tempColor = cell.GetComponent<Image> ().color;
				cellImage.color = Color.white;
				cellImage.DOColor (redColor, 0.2f).SetEase(Ease.Linear).OnComplete (() =>
				{
					cell.GetComponent<Image> ().color = tempColor;
				});
			}
		}
	}

	/// <summary>
	/// Same match test as CheckAnswer, without the cell animation or advancing. RevealLetter pairs
	/// it with CorrectAnswerAnimation.
	/// </summary>
	public bool CheckAnswerReveal (Question question)
	{
		var openString = string.Empty;

		foreach (var cell in question.cells)
		{
			openString += cell.GetComponentInChildren<Text> ().text;
		}
        
        if (openString == question.answer_true)
		{
			// As in CheckAnswer, the timer pauses while the next question comes in.
			gameState = GameState.pause;

			if (mainSpineAnimation != null)
			{
				mainSpineAnimation.StartRightAnswerSequences();
			}

			foreach (Transform child in answerPanel)
			{
				var abs = child.gameObject.GetComponent<AnswerBtnScript> ();
				var btn = abs.button.GetComponent<Button> ();
				btn.interactable = false;
			}

			SoundEffectsHelper.Instance.MakeCorrectSound();
			return true;
		}

		return false;
	}

	public void CorrectAnswerAnimation (Question question)
	{
		var delay = 0f;

		foreach (var cell in question.cells)
		{
			cell.GetComponent<CellScript> ().isOpen = true;
			var cellImage = cell.GetComponent<Image> ();
			cellImage.DOComplete (true);
			cellImage.color = Color.white;
			cell.transform.SetAsLastSibling ();
			cell.transform.DOComplete (true);
			cell.transform.DOScale (1.5f, 0.1f).SetDelay (delay);
			cell.transform.DOScale (1f, 0.1f).SetDelay (.1f + delay);
			cellImage.DOColor (greenColor, 0.2f).SetDelay (delay).SetEase(Ease.Linear).OnComplete(() =>
			{
				cellImage.color = cell.GetComponent<Button>().interactable ? grayColor : Color.white;
			});
			delay += 0.05f;
		}

		// A 0.4 s tail, twice CheckAnswer's, before NextQuestion.
		delay += 0.4f;

		Invoke ("NextQuestion", delay);
	}

	IEnumerator ShowCompletePanel ()
	{
		// Moves the score panel under the gift panel and centers it there.
		scorePanel.transform.parent = giftPanel.transform;
		scorePanel.transform.localPosition = Vector3.zero;
		giftSpine.SetActive (false);
		completePanel.SetActive (true);
		// totalPlay counts finished rounds of this event; it is saved with the event by
		// SavePlayerPrefs below.
		ttEvent.totalPlay++;
		var totalPlay = ttEvent.totalPlay;

		for (var i = 0; i < checkOverlays.Length; i++)
		{
			var isClaimed = ttEvent.rewards[i].isClaimed;
			checkOverlays[i].SetActive(isClaimed);
		}

		var maxCheckPoint = checkPointScores [checkPointScores.Length - 1];

		// The bar refill takes 0.2 s per point, capped at the highest checkpoint, matching the 0.2
		// s count-up below. Example: a score of 4 with a top checkpoint of 6 takes 0.8 s.
		var tweenDuration = score >= maxCheckPoint ? 0.2f * maxCheckPoint : 0.2f * score;
		scoreBar.DOFillAmount(0f, tweenDuration).From().OnComplete(() =>
		{
			
		});

		var totalReward = 0;

		// Counts the score up from 0, one step every 0.2 s. Each checkpoint reached on the way
		// shows its overlay.
		for (var i = 0; i <= score; i++)
		{
			scoreText.text = i.ToString();

			for (var j = 0; j < checkPointScores.Length; j++)
			{
				if (i == checkPointScores [j])
				{
					checkOverlays [j].SetActive (true);

					var isClaimed = ttEvent.rewards[j].isClaimed;
					// A tier not yet claimed is claimed here. The flag is stored in GlobalScript,
					// on the event and in PlayerPrefs, the claim dates are stamped, and the tier's
					// gift is granted. Tier analytics are sent at most once per event and tier,
					// guarded by a PlayerPrefs flag.
					if (!isClaimed)
					{
						GlobalScript.Instance.timeTrialGiftClaimed[packageId, j] = true;
						ttEvent.rewards[j].isClaimed = true;
						GlobalScript.Instance.timeTrialLastGiftClaimedDate[packageId] = DateTime.Now;
						ttEvent.lastRewardClaimDate = DateTime.Now;
						ttEvent.lastRewardClaimDateText = ttEvent.lastRewardClaimDate.ToString();
						PlayerPrefs.SetInt(GlobalScript.Instance.ttGiftClaimDataName + packageId + "-" + j, 1);
						PlayerPrefs.SetString(GlobalScript.Instance.ttLastClaimDataName + packageId, GlobalScript.Instance.timeTrialLastGiftClaimedDate[packageId].ToString("s"));
						PlayerPrefs.SetString(GlobalScript.Instance.ttLastDailyClaimDataName, System.DateTime.Now.ToString("s"));
						GlobalScript.Instance.timeTrialDailyGiftClaimed = true;
						
						GenerateGift(ttEvent.rewards[j].currency, ttEvent.rewards[j].total, j, giftIcon);
						totalReward++;

						if (ttEvent.isSpecial)
						{
							if (PlayerPrefs.GetInt("LogTimeTrialTierEvent" + GlobalScript.Instance.timeTrialEventId + "-" + j) == 0)
							{
								AnalyticsManager.Instance.LogTimeTrialTier(0, j, ttEvent.totalPlay, true);
								PlayerPrefs.SetInt("LogTimeTrialTierEvent" + GlobalScript.Instance.timeTrialEventId + "-" + j, 1);
							}	
						} else
						{
							if (PlayerPrefs.GetInt("LogTimeTrialTierReg" + ttEvent.id + "-" + j) == 0)
							{
								AnalyticsManager.Instance.LogTimeTrialTier(ttEvent.id, j, ttEvent.totalPlay, false);
								PlayerPrefs.SetInt("LogTimeTrialTierReg" + ttEvent.id + "-" + j, 1);
							}	
						}
					} else
					{
						// A tier already claimed adds its rewardPoints to refreshCollect. Each
						// such tier reassigns showRefresh, and only j == 2 can make it true: when
						// no lastSuggestRefresh date is stored, or that date is before today.
						refreshCollect += rewardPoints[j];
						showRefresh = (j == 2 && (!PlayerPrefs.HasKey("lastSuggestRefresh") || DateTime.Now.Date > DateTime.Parse(PlayerPrefs.GetString("lastSuggestRefresh")).Date));
					}
				}
			}

			yield return new WaitForSeconds (0.2f);
		}

		// The coroutine waits here until the refresh, purchase and wardrobe panels are all closed.
		if (showRefresh)
		{
			RefreshTimeTrialPanel.Instance.refreshCost = ttEvent.refreshCost;
			RefreshTimeTrialPanel.Instance.ShowPanel(ttEvent);
			yield return new WaitUntil(() => !RefreshTimeTrialPanel.Instance.refreshPanel.activeInHierarchy && !IapManager.Instance.iapPanel.activeInHierarchy && !WardrobeManager.Instance.wardrobePanel.activeInHierarchy);
		}

		// One bonus line per granted currency. Each icon keeps its height and takes the width that
		// keeps its sprite's proportions. Example: a 200x100 sprite at height 80 becomes 160 wide.
		// The off/on toggles and forced rebuilds refresh the layout with the new sizes.
		for (var i = 0; i < rewards.Count; i++)
		{
			bonusCoinTexts[i].text = rewards[i].total.ToString();
			bonusCoinTexts[i].gameObject.SetActive(false);
			bonusCoinTexts[i].gameObject.SetActive(true);
			bonusCoinObjects[i].GetComponent<Image>().sprite = GlobalScript.Instance.currencySprites[(int)rewards[i].currency];
            var tempSize = bonusCoinObjects[i].GetComponent<RectTransform>().sizeDelta;
            float spriteWidth = bonusCoinObjects[i].GetComponent<Image>().sprite.texture.width;
            float spriteHeight = bonusCoinObjects[i].GetComponent<Image>().sprite.texture.height;
			bonusCoinObjects[i].GetComponent<RectTransform>().sizeDelta = new Vector2(tempSize.y / spriteHeight * spriteWidth, tempSize.y);
			bonusCoinObjects[i].SetActive(false);
			bonusCoinObjects[i].SetActive(true);
			
			LayoutRebuilder.ForceRebuildLayoutImmediate (bonusCoinTexts[i].GetComponentInParent<RectTransform>());
			LayoutRebuilder.ForceRebuildLayoutImmediate (bonusCoinObjects[i].GetComponentInParent<RectTransform>());
		}

		Canvas.ForceUpdateCanvases ();

		congratsText.text = score + " SOAL BERHASIL TERJAWAB!";

		if (score > ttEvent.maxScores)
		{
			ttEvent.maxScores = score;
		}

		// The best score only rises, while the last score is always replaced.
		ttEvent.lastScores = score;

		SavePlayerPrefs ();

		//Analytics
		if (totalPlay == 1 || totalPlay % 3 == 0)
		{
			// Play counts are logged on the first round and on every third one (3, 6, 9…). Special
			// events report id 0 with their totalDonat; regular events report their id with
			// totalSirup.
			var currency = (ttEvent.isSpecial) ? GlobalScript.Instance.totalDonat : GlobalScript.Instance.totalSirup;
			if (ttEvent.isSpecial)
			{
				AnalyticsManager.Instance.LogTimeTrialPlayCount(0, totalPlay, currency, true);
			} else
			{
				AnalyticsManager.Instance.LogTimeTrialPlayCount(ttEvent.id, totalPlay, currency, false);
			}
		}
		// Scores are logged only for the first three rounds.
		if (totalPlay <= 3)
		{
			if (ttEvent.isSpecial)
			{
				AnalyticsManager.Instance.LogTimeTrialScore(0, totalPlay, score, true);
			}
			else
			{
				AnalyticsManager.Instance.LogTimeTrialScore(ttEvent.id, totalPlay, score, false);
			}
		}

		// Without ad-free status and without the refresh offer, odd-numbered rounds of the session
		// (1, 3, 5…) use up a free interstitial pass if one is left. Otherwise they show an
		// interstitial from the first ready provider.
		if (!GlobalScript.Instance.adFree && !showRefresh)
		{
			GlobalScript.Instance.timeTrialTotalPlaySession++;

			if (GlobalScript.Instance.timeTrialTotalPlaySession % 2 != 0)
			{
				if (GlobalScript.Instance.freeInterstitial > 0)
				{
					GlobalScript.Instance.freeInterstitial--;
				}
				else
				{
					if (YouAppiScript.Instance.interstitialAdReady())
					{
						YouAppiScript.Instance.showInterstitialAd();
					}
					else if (GoogleMobileAdsScript.Instance.interstitial.IsLoaded())
					{
						YouAppiScript.Instance.loadInterstitialAd();
						GoogleMobileAdsScript.Instance.ShowInterstitial();
					}
				}
				
				print("interstitial-" + GlobalScript.Instance.timeTrialTotalPlaySession);
			}
			else
			{
				print("skip interstitial-" + GlobalScript.Instance.timeTrialTotalPlaySession);
			}
		}
		
		// totalReward is recounted from the gift icons in the first two coin boxes. That count
		// decides between the gift view and the try-again header.
		totalReward = coinBox[0].childCount + coinBox[1].childCount;
		scorePanel.SetActive (false);
		
		if (totalReward > 0)
		{
			giftSpine.SetActive (true);
			headerText.text = "SELAMAT!";
			hadiahText.SetActive (true);
		} else
		{
			giftPanel.SetActive (false);
			headerText.text = "COBA LAGI!";
			hadiahText.SetActive (false);
		}
	}

	/// <summary>
	/// Claims every checkpoint tier at once and grants each tier's gift. The PlayerPrefs claim keys
	/// are written only for special events; for both kinds the claim is also saved in the event
	/// data through SavePlayerPrefs.
	/// </summary>
	public void GenerateRefreshCollect ()
	{
		for (var i = 0; i < checkPointScores.Length; i++)
		{
			if (ttEvent.isSpecial)
			{
				GlobalScript.Instance.timeTrialGiftClaimed[packageId, i] = true;
				GlobalScript.Instance.timeTrialLastGiftClaimedDate[packageId] = DateTime.Now;
				PlayerPrefs.SetInt(GlobalScript.Instance.ttGiftClaimDataName + packageId + "-" + i, 1);
				PlayerPrefs.SetString(GlobalScript.Instance.ttLastClaimDataName + packageId, GlobalScript.Instance.timeTrialLastGiftClaimedDate[packageId].ToString("s"));
				PlayerPrefs.SetString(GlobalScript.Instance.ttLastDailyClaimDataName, System.DateTime.Now.ToString("s"));
			}

			GlobalScript.Instance.timeTrialDailyGiftClaimed = true;
			ttEvent.rewards[i].isClaimed = true;
			ttEvent.lastRewardClaimDate = DateTime.Now;
			ttEvent.lastRewardClaimDateText = ttEvent.lastRewardClaimDate.ToString();
			SavePlayerPrefs();

			GenerateGift(ttEvent.rewards[i].currency, ttEvent.rewards[i].total, i, giftIcon);
		}
	}

	public void CloseGiftPanel ()
	{
		SoundEffectsHelper.Instance.MakeWinSound();
		if (completeSpineAnimation != null)
		{
			completeSpineAnimation.StartCompleteSequences();	
		}
		
		// Fades the gift panel's backdrop, then disables its Image.
		giftPanel.GetComponent<Image>().DOComplete(true);
		giftPanel.GetComponent<Image>().DOFade(0f, .5f).OnComplete(() =>
			giftPanel.GetComponent<Image>().enabled = false);

		// Each gift icon flies to the bonus line with its coin box's index, starting after a
		// random 0 to 0.5 s, and hides when it arrives.
		for (var i = 0; i < coinBox.Length; i++)
		{
			foreach (Transform gift in coinBox[i])
			{
				gift.gameObject.SetActive(true);
				gift.DOMove(bonusCoinObjects[i].transform.position, .2f).SetDelay(Random.Range(0f, .5f))
					.SetEase(Ease.InBounce).OnComplete(() => gift.gameObject.SetActive(false));
			}
		}
	}

	/// <summary>
	/// Grants one tier's reward. It applies the bonuses, merges the reward into rewards, spawns one
	/// icon per unit and adds the amount to the player's currency.
	/// </summary>
	public void GenerateGift (Currency cur, int totalGift, int tier, GameObject giftObject)
	{
		giftObject.GetComponent<Image> ().sprite = GlobalScript.Instance.currencySprites [(int)cur];

		// Sirup is doubled before the hat bonus is added, so the hat bonus itself is not doubled.
		if (isDoubleSyrup)
		{
			if (cur == Currency.sirup)
			{
				totalGift *= 2;
			}
		}
		
		var currentHat = WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId];
		// A matching hat effect adds its value when it is uncapped (max 0) or under its daily max,
		// and the added amount counts toward today's total. Example: with value 2, max 4 and 2
		// already used today, the gift gets +2, today's total becomes 4 and later gifts get
		// nothing until the date changes. The check comes before the addition, so the total can
		// pass max.
		foreach (var effect in currentHat.effects)
		{
			if (cur == effect.currency)
			{
				if (tier == effect.tier || effect.tier == 3)
				{
					if (effect.lastEffectUseDate.Date != DateTime.Now.Date)
					{
						effect.totalToday = 0;
					}
						
					if (effect.max == 0 || effect.totalToday < effect.max)
					{
						totalGift += effect.value;
						effect.totalToday += effect.value;
						effect.lastEffectUseDate = DateTime.Now;
					}
				}
			}
		}
		WardrobeManager.Instance.hats[WardrobeManager.Instance.selectedHatId] = currentHat;
		WardrobeManager.Instance.SavePlayerPrefs();

		int coinBoxId;
		// coinBoxId is the index of this currency's entry in rewards: the index of the matching
		// entry, or the new last index when the currency is appended. Example: with koin then
		// sirup in rewards, a sirup gift uses box 1 and a new third currency uses box 2.
		if (rewards.Count == 0 || rewards == null)
		{
			rewards.Add (new TTReward (cur, totalGift));
			coinBoxId = 0;
		} else
		{
			var firstReward = true;
			var counter = 0;
			foreach (var reward in rewards)
			{
				if (reward.currency == cur)
				{
					reward.total += totalGift;
					firstReward = false;
					break;
				}

				counter++;
			}

			if (firstReward)
			{
				rewards.Add (new TTReward (cur, totalGift));
			}
			coinBoxId = counter;
		}				

		// One icon per unit of the reward, placed at a random offset of -50 to 49 on each axis,
		// since integer Random.Range excludes its upper bound.
		for (var i = 0; i < totalGift; i++)
		{
			var newGift = Instantiate (giftObject, coinBox[coinBoxId], false);
			var position = new Vector3 (Random.Range (-50, 50), Random.Range (-50, 50), 0);
			newGift.GetComponent<RectTransform>().sizeDelta = new Vector2(55, 55);
			newGift.transform.localPosition = position;
		}

		UpdateDataCurrency(cur, totalGift);
	}

	public void GoToScene (string sceneName)
	{
		SceneManager.LoadScene (sceneName);
	}

	public void OnClick_Back ()
	{
		SceneManager.LoadScene ("SelectLevelTimeTrial");
	}

	/// <summary>
	/// Writes the event back into the shared special or regular collection under its id. The whole
	/// collection is then saved to PlayerPrefs as one JSON string.
	/// </summary>
	public void SavePlayerPrefs ()
	{
		if (ttEvent.isSpecial)
		{
			GlobalScript.Instance.specialTimeTrialEvents[ttEvent.id] = ttEvent;

			var saveTimeTrialData = JsonConvert.SerializeObject(GlobalScript.Instance.specialTimeTrialEvents);
			PlayerPrefs.SetString(GlobalScript.Instance.timeTrialSpecialDataName, saveTimeTrialData);
		} else
		{
			GlobalScript.Instance.timeTrialEvents[ttEvent.id] = ttEvent;
		
			var saveTimeTrialData = JsonConvert.SerializeObject(GlobalScript.Instance.timeTrialEvents);
			PlayerPrefs.SetString(GlobalScript.Instance.timeTrialRegulerDataName, saveTimeTrialData);
		}
	}

	private void UpdateDataCurrency (Currency currency, int val)
	{
		// koin and kado go through GlobalScript's add methods. Each other listed currency is added
		// to its GlobalScript total, and that total is written to its PlayerPrefs key. A currency
		// without a case is not credited.
		switch (currency)
		{
			case Currency.koin:
				GlobalScript.Instance.AddCoin(val);

				break;
			case Currency.kado:
				GlobalScript.Instance.AddGift(val);

				break;
			case Currency.bedug:
				GlobalScript.Instance.totalBedug += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.bedugDataName, GlobalScript.Instance.totalBedug);
				break;
			case Currency.ketupat:
				GlobalScript.Instance.totalKetupat += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.ketupatDataName, GlobalScript.Instance.totalKetupat);
				break;
			case Currency.sirup:
				GlobalScript.Instance.totalSirup += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.sirupDataName, GlobalScript.Instance.totalSirup);
				break;
			case Currency.donat:
				GlobalScript.Instance.totalDonat += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.donatDataName, GlobalScript.Instance.totalDonat);
				break;
			case Currency.bendera:
				GlobalScript.Instance.totalBendera += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.flagDataName, GlobalScript.Instance.totalBendera);
				break;
			case Currency.garuda:
				GlobalScript.Instance.totalGaruda += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.garudaDataName, GlobalScript.Instance.totalGaruda);
				break;
			case Currency.mic:
				GlobalScript.Instance.totalMic += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.micDataName, GlobalScript.Instance.totalMic);
				break;
			case Currency.tangan:
				GlobalScript.Instance.totalTangan += val;
				PlayerPrefs.SetInt(GlobalScript.Instance.tanganDataName, GlobalScript.Instance.totalTangan);
				break;
		}
	}

	public void OnClick_PayHelp (string helpType)
	{
		// "reveal" opens one letter for revealCost coins and plays a sound when coins are short.
		// "skip" solves the question for skipCost coins and does nothing when coins are short.
		// Other values are ignored.
		switch (helpType)
		{
			case "reveal":
				if (GlobalScript.Instance.coinCurrent >= revealCost)
				{
					if (mainSpineAnimation != null)
					{
						mainSpineAnimation.StartHelpSequences();
					}
					GlobalScript.Instance.SpendCoin(revealCost);
					RevealLetter(questions[currentQuestionId]);
				}
				else
				{
					SoundEffectsHelper.Instance.MakeNotEnoughCoinSound();
				}
				break;
			case "skip":
				if (GlobalScript.Instance.coinCurrent >= skipCost)
				{
					GlobalScript.Instance.SpendCoin(skipCost);
					SolveQuestion();
				}
				break;
		}
	}

	public void RevealLetter (Question question)
	{
		var counter = 0;
		SoundEffectsHelper.Instance.MakeRevealLetterSound();
		// Works on the first cell that is not open. The break below ends the walk after that cell,
		// so each call reveals at most one letter. counter ends as that cell's index, or as the
		// cell count if every cell is open.
		foreach (var cell in question.cells)
		{
			if (!cell.GetComponent<CellScript>().isOpen)
			{
				// A wrong letter in the cell is handed back to the panel first.
				if (cell.GetComponent<CellScript>().isFilled)
				{
					if (cell.GetComponentInChildren<Text>().text != question.answer_true[counter].ToString())
					{
						cell.GetComponent<CellScript>().answerBtn.GetComponent<AnswerBtnScript>().UnselectButton();
					}
				}

				// The needed letter is taken from the first unselected button showing it. That
				// button is hidden, and its slot in answerChars becomes "*" so a redrawn panel
				// keeps it used. If no button matches, the cell is still revealed.
				if (!cell.GetComponent<CellScript>().isFilled || cell.GetComponentInChildren<Text>().text != question.answer_true[counter].ToString())
				{
					var count = 0;

					foreach (Transform child in answerPanel)
					{
						var abs = child.gameObject.GetComponent<AnswerBtnScript> ();
						var button = abs.button;
						if (button.GetComponentInChildren<Text>().text == question.answer_true[counter].ToString() && !abs.isSelected)
						{
							abs.isSelected = true;
							button.transform.DOComplete(true);
							abs.filler.transform.DOComplete(true);
							button.transform.DOScale(0, .1f).SetEase(Ease.InBack);
							abs.filler.transform.DOScale(1, .1f).SetEase(Ease.OutBack).SetDelay(.1f);
							question.answerChars = question.answerChars.EditCharAt("*", count);
							break;
						}
						count++;
					}
				}
				else
				{
					// A correct letter already in place keeps its button; only that button's slot
					// in answerChars is marked used.
					question.answerChars = question.answerChars.EditCharAt("*", cell.GetComponent<CellScript>().answerBtn.GetComponent<AnswerBtnScript>().id);
				}

				cell.GetComponentInChildren<Text>().text = question.answer_true[counter].ToString();
				cell.transform.DOComplete (true);
				cell.transform.DOScale(1.5f, 0.1f);
				cell.transform.DOScale(1f, 0.1f).SetDelay(.1f);
				
				// openText records the revealed letters by position.
				question.openText = question.openText.EditCharAt(question.answer_true[counter].ToString(), counter);

                cell.GetComponent<CellScript>().isOpen = true;
                var cellImage = cell.GetComponent<Image>();
                cellImage.DOComplete(true);

                cellImage.color = Color.white;
				// The reveal button stays disabled during the 0.2 s flash. When the flash ends,
				// the button is re-enabled and an answer that is now complete is scored through
				// CorrectAnswerAnimation.
				helpRevealButton.GetComponent<Button>().interactable = false;

                cellImage.DOColor(greenColor, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    cellImage.color = grayColor;
					helpRevealButton.GetComponent<Button>().interactable = true;
					if (CheckAnswerReveal(questions[currentQuestionId]))
					{
						CorrectAnswerAnimation(questions[currentQuestionId]);
					}	
                });
                
				break;
			}
			counter++;
		}

		// counter stops at the revealed cell. The selection moves on only if that cell was the
		// selected one, and here the colors are yellow and dark yellow instead of white and
		// yellow. With no empty cell after it, the selection moves to the next cell that is not
		// open, so the next letter cannot overwrite the revealed one.
		if (selectedCellId == counter)
		{
			var cells = question.cells;
			if (selectedCellId < cells.Count - 1)
			{
				for (var i = selectedCellId + 1; i < cells.Count; i++)
				{
					if (!cells[i].GetComponent<CellScript>().isOpen && !cells[i].GetComponent<CellScript>().isFilled)
					{
						cells[selectedCellId].GetComponent<Image>().color = yellowColor;
						selectedCellId = i;
						cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;
						break;
					}
				}
				for (var i = selectedCellId + 1; i < cells.Count && selectedCellId == counter; i++)
				{
					if (!cells[i].GetComponent<CellScript>().isOpen)
					{
						cells[selectedCellId].GetComponent<Image>().color = yellowColor;
						selectedCellId = i;
						cells[selectedCellId].GetComponent<Image>().color = darkYellowColor;
					}
				}
			}
		}
	}

	public void HelpSkip ()
	{
		// Uses a free skip charge: moves to the next question without scoring and saves the
		// remaining count. Spending the last charge stores a recharge time 2 hours ahead in the
		// sortable "s" format and dims the skip icon.
		if (GlobalScript.Instance.totalHelpSkip > 0)
		{
			AnalyticsManager.Instance.LogTimeTrialSkipUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "skip");

			if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUseSkip) == 0)
			{
				AnalyticsManager.Instance.LogTimeTrialBoosterUserbase("skip");
				PlayerPrefs.SetInt(AnalyticsManager.Instance.prefFirstUseSkip, 1);
			}
			
			SkipQuestion ();

			GlobalScript.Instance.totalHelpSkip -= 1;
			PlayerPrefs.SetInt (GlobalScript.Instance.helpSkipDataName, GlobalScript.Instance.totalHelpSkip);
			helpSkipText.text = GlobalScript.Instance.totalHelpSkip.ToString();

			if (GlobalScript.Instance.totalHelpSkip == 0)
			{
				var nextRecharge = DateTime.Now.AddHours(2);
				PlayerPrefs.SetString(GlobalScript.Instance.helpSkipNextRechargeDataName, nextRecharge.ToString("s"));
				
				var notAvailableColor = new Color(1, 1, 1, 0.5f); 
				helpSkipText.color = helpSkipIcon.color = notAvailableColor;
			}
		}
	}

	public void HelpExtend ()
	{
		// A free extension adds 10 seconds and spends a charge. Spending the last charge stores
		// the start of tomorrow as its recharge time. If the offer panel is open, the clock
		// restarts and the panel closes. Example: at timeout, 0 + 10 leaves 10 s and Update
		// resumes ticking.
		if (GlobalScript.Instance.totalHelpExtend > 0)
		{
			AnalyticsManager.Instance.LogTimeTrialExtendTimeUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "bantuan");

			if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend) == 0)
			{
				AnalyticsManager.Instance.LogTimeTrialBoosterUserbase("extend");
				PlayerPrefs.SetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend, 1);
			}
			
			// After this, the next timeout skips the offer.
			alreadyExtend = true;
			timerCounter += 10;
			GlobalScript.Instance.totalHelpExtend -= 1;
			PlayerPrefs.SetInt (GlobalScript.Instance.helpExtendDataName, GlobalScript.Instance.totalHelpExtend);
			helpExtendText.text = GlobalScript.Instance.totalHelpExtend.ToString();

			if (GlobalScript.Instance.totalHelpExtend == 0)
			{
				var nextRecharge = DateTime.Now.AddDays(1).Date;
				PlayerPrefs.SetString(GlobalScript.Instance.helpExtendNextRechargeDataName, nextRecharge.ToString("s"));
			}

			if (customPanel != null && customPanel.activeInHierarchy)
			{
				gameState = GameState.play;
				ClosePanel();
			}
		}
	}

	/// <summary>
	/// Costs a flat 10 coins; with fewer coins the purchase panel opens instead.
	/// </summary>
	public void HelpExtendViaCoin ()
	{
		if (GlobalScript.Instance.coinCurrent >= 10)
		{
			AnalyticsManager.Instance.LogTimeTrialExtendTimeUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "koin");

			if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend) == 0)
			{
				AnalyticsManager.Instance.LogTimeTrialBoosterUserbase("extend");
				PlayerPrefs.SetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend, 1);
			}
			
			alreadyExtend = true;
			timerCounter += 10;
			GlobalScript.Instance.SpendCoin(10);
			SoundEffectsHelper.Instance.MakePurchaseSound();
			ClosePanel();
			gameState = GameState.play;
		}
		else
		{
			IapManager.Instance.ShowPanel();
		}
	}

	/// <summary>
	/// Reward for a finished video: closes the warning, adds 10 seconds and resumes the clock as
	/// HelpExtend does, without spending a charge or coins.
	/// </summary>
	public void HelpExtendViaAds ()
	{
		CloseAdsWarningPanel();
		AnalyticsManager.Instance.LogTimeTrialExtendTimeUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "iklan");

		if (PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend) == 0)
		{
			AnalyticsManager.Instance.LogTimeTrialBoosterUserbase("extend");
			PlayerPrefs.SetInt(AnalyticsManager.Instance.prefFirstUseTimeExtend, 1);
		}
		
		alreadyExtend = true;
		timerCounter += 10;
		if (customPanel != null && customPanel.activeInHierarchy)
		{
			gameState = GameState.play;
			ClosePanel();
		}
	}

	/// <summary>
	/// Ends the round without extending.
	/// </summary>
	public void DeclineExtend ()
	{
		AnalyticsManager.Instance.LogTimeTrialExtendTimeUsage(ttEvent.isSpecial ? -99 : ttEvent.id, "none");

		ClosePanel();
		StartCoroutine(ShowCompletePanel());
	}


	/// <summary>
	/// Caches the panel's overlay Image and its first child for ShowPanel and ClosePanel, then
	/// opens it.
	/// </summary>
	public void ShowExtendOfferPanelA ()
	{
		customPanel = extendOfferPanelA;
		overlayImage = customPanel.GetComponent<Image>();
		panel = customPanel.transform.GetChild(0);
		ShowPanel();
	}

	public void ShowExtendOfferPanelB ()
	{
		customPanel = extendOfferPanelB;
		overlayImage = customPanel.GetComponent<Image>();
		panel = customPanel.transform.GetChild(0);
		ShowPanel();
	}

	/// <summary>
	/// The score panel moves into the offer panel. The overlay fades in from transparent and the
	/// dialog slides up from y -1280.
	/// </summary>
	public void ShowPanel ()
	{
		scorePanel.transform.parent = customPanel.transform;
		
		GlobalScript.Instance.panelActive = true;
		activePanel = "extendOffer";
		customPanel.SetActive(true);
		overlayImage.DOComplete(true);
		overlayImage.DOFade(0f, 0.2f).From();
		panel.DOComplete(true);
		panel.DOLocalMoveY(-1280, 0.2f, true).From().SetDelay(0f).SetEase(Ease.OutBack);		
	}

	/// <summary>
	/// Position and alpha are read before animating, so the panel can be put back after it slides
	/// out and is ready for the next ShowPanel. The global panel flag clears only when the slide
	/// ends.
	/// </summary>
	public void ClosePanel ()
	{
		scorePanel.transform.parent = transform.parent;
		
		var pos = customPanel.transform.GetChild(0).localPosition;
		var currentAlpha = customPanel.GetComponent<Image>().color.a;

		overlayImage.DOComplete(true);
		overlayImage.DOFade(0f, 0.2f);
		panel.DOComplete(true);
		panel.DOLocalMoveY(-1280, 0.2f, true).SetDelay(0f).SetEase(Ease.InBack).OnComplete(() =>
		{
			customPanel.SetActive (false);
			panel.localPosition = pos;
			overlayImage.color = new Color(0f, 0f, 0f, currentAlpha);	
			GlobalScript.Instance.panelActive = false;
		});
	}

	/// <summary>
	/// Shows the loading warning and disables the ad button before handing the request to
	/// VideoAdsScript with the extendOffer key.
	/// </summary>
	public void OnClick_PayAds()
	{
		ShowAdsWarningPanel("loading");
		videoAdButton.GetComponent<Button>().interactable = false;
		VideoAdsScript.Instance.ShowVideoAds("extendOffer");
	}

	/// <summary>
	/// Tries ad sources in this order: the Unity Ads rewardedVideo placement, a loaded Google
	/// rewarded video, any ready Unity Ads placement, then a loaded Google interstitial video. If
	/// none is available, it shows the unavailable warning. The button is disabled during the check
	/// and re-enabled on every path.
	/// </summary>
	private void CheckShowVideoAds()
	{
		videoAdButton.GetComponent<Button>().interactable = false;
		
		print("check ads ready");
		
		if (Advertisement.IsReady("rewardedVideo"))
		{
			print("ads is ready");
			var options = new ShowOptions
			{
				resultCallback = HandleShowResult
			};
			Advertisement.Show("rewardedVideo", options);
			print("show ads");
			videoAdButton.GetComponent<Button>().interactable = true;
		}
		else if (GoogleMobileAdsScript.Instance != null && GoogleMobileAdsScript.Instance.rewardBasedVideo.IsLoaded())
		{
			videoAdButton.GetComponent<Button>().interactable = true;
			GoogleMobileAdsScript.Instance.ShowRewardedVideo("extendOffer");
		}
		else if (Advertisement.IsReady())
		{
			var options = new ShowOptions
			{
				resultCallback = HandleShowResult
			};
			Advertisement.Show(options);
			videoAdButton.GetComponent<Button>().interactable = true;
		}
		else if (GoogleMobileAdsScript.Instance != null && GoogleMobileAdsScript.Instance.interstitialVideo.IsLoaded())
		{
			videoAdButton.GetComponent<Button>().interactable = true;
			GoogleMobileAdsScript.Instance.ShowInterstitialVideo("extendOffer");
		}
		else
		{
			ShowAdsWarningPanel("unavailable");
			videoAdButton.GetComponent<Button>().interactable = true;
		}
	}

	/// <summary>
	/// Only a finished Unity Ads video grants the extension; skipped or failed results show a
	/// warning instead.
	/// </summary>
	private void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				print("ads closed");
				CloseAdsWarningPanel();
				HelpExtendViaAds();
				break;
			case ShowResult.Skipped:
				print("ads skipped");
				ShowAdsWarningPanel("skipped");
				break;
			case ShowResult.Failed:
				print("ads error");
				ShowAdsWarningPanel("failed");
				break;
		}
	}

	/// <summary>
	/// Maps the status to an activePanel key and a message, and "loading" hides the OK button. An
	/// unknown status still opens the panel with its previous text.
	/// </summary>
	public void ShowAdsWarningPanel(string status)
	{
		switch (status)
		{
			case "loading":
				activePanel = "loadVideoAds";
				videoAdsStatusText.text = "Memuat iklan";
				adsOkButton.SetActive(false);
				break;
			
			case "skipped":
				activePanel = "videoAdsSkipped";
				videoAdsStatusText.text = "Harap tonton sampai selesai!";
				adsOkButton.SetActive(true);
				break;
			
			case "unavailable":
				activePanel = "videoAdsUnavailable";
				videoAdsStatusText.text = "Iklan belum tersedia";
				adsOkButton.SetActive(true);
				break;
			
			case "failed":
				activePanel = "videoAdsUnavailable";
				videoAdsStatusText.text = "Iklan gagal ditampilkan";
				adsOkButton.SetActive(true);
				break;
			
			default:
				break;
		}
		
		GlobalScript.Instance.panelActive = true;
		videoAdsWarningPanel.SetActive(true);
		videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
		videoAdsWarningPanel.GetComponent<Image>().DOFade(0f, 0.2f).From();
		videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
		videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).From().SetDelay(0f).SetEase(Ease.OutBack);
	}

	/// <summary>
	/// Same restore pattern as ClosePanel, except that the ad button is re-enabled at once rather
	/// than when the slide ends.
	/// </summary>
	public void CloseAdsWarningPanel()
	{
		var pos = videoAdsWarningPanel.transform.GetChild(0).localPosition;
		var currentAlpha = videoAdsWarningPanel.GetComponent<Image>().color.a;

		videoAdsWarningPanel.GetComponent<Image>().DOComplete(true);
		videoAdsWarningPanel.GetComponent<Image>().DOFade(0f, 0.2f);
		videoAdsWarningPanel.transform.GetChild(0).DOComplete(true);
		videoAdsWarningPanel.transform.GetChild(0).DOLocalMoveY(-1280, 0.2f, true).SetDelay(0f).SetEase(Ease.InBack).OnComplete(() =>
		{
			videoAdsWarningPanel.SetActive(false);
			videoAdsWarningPanel.transform.GetChild(0).localPosition = pos;
			videoAdsWarningPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});
		videoAdButton.GetComponent<Button>().interactable = true;
	}

	public enum GameState {play,pause,over}
	public enum PanelStatus { loadVideoAds, videoAdsSkipped, videoAdsUnavailable }
}
