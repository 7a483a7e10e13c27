/*
 * Builds the select-level screen for the package selected in GlobalScript. Start sets the
 * singleton and loads the data. Crosswords with no questions are filled from Resources JSON, the
 * package percentage is worked out and animated, and follow-up panels may be queued once the bar
 * is full. The categories are then saved to PlayerPrefs, and level buttons and an optional special
 * time-trial button are built. Update mirrors the animated progressValue into textProgress.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

public class LevelManager : MonoBehaviour
{
	public static LevelManager Instance;

	public Text textTitle; //chapter title in select levels panel
	public Text textPackage; //package title in select levels panel
	public Text textProgress; //progress in select levels panel
	public Text textPercent; //percentage of progress
	public Image progressBar;
	public Transform panelLevel;
	public LevelButton levelButton;
	public TimeTrialButton timeTrialButton;
	public GameObject checkImage;
	public TimeTrialButton ttButton;
	/// <summary>
	/// Tweened integer percentage that Update copies into textProgress.
	/// </summary>
	public int progressValue = 0;
	public bool timeTrialOpen;
	public GameObject panelKado;

	// Use this for initialization
	void Start ()
	{
		Instance = this;

		GetDataFromResources ();
	}

	void GetDataFromResources ()
	{
		int categoryId = GlobalScript.Instance.categoryId;
		int packageId = GlobalScript.Instance.packageId;
		Category category = GlobalScript.Instance.categories [categoryId];
		Package package = GlobalScript.Instance.selectedPackage;

		if (GlobalScript.Instance.eventAvailable && (GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId)) {
			textTitle.text = "Hidangan Spesial " + (packageId + 1);
		} else {
			textTitle.text = category.category_title + " " + (packageId + 1);
		}
		textPackage.text = package.package_title;

		int id = 0;
		int progress = 0;
		int progressTotal = 0;

		// Loops over a copy because the body replaces items in package.crossword by index, and
		// doing that on the list being looped over would break the loop.
		foreach (Crossword crossword in new List<Crossword> (package.crossword)) {

			if (crossword.question == null || crossword.question.Count == 0) {
				// For example, category 2, package 0, crossword 3 gives
				// "crosswords/category2/package0/tts3".
				string path = "crosswords/category" + categoryId + "/package" + packageId + "/tts" + id;

				TextAsset txt = (TextAsset)Resources.Load (path, typeof(TextAsset));
				Crossword newCrossword = new Crossword ();
				// Resource files may wrap the crossword in a "data" field, and only that field is
				// deserialized. Otherwise the whole text is the crossword.
				if (txt.text.Contains ("\"data\":")) {
					JObject jsonContent = JObject.Parse (txt.text);
					newCrossword = JsonConvert.DeserializeObject<Crossword> ((jsonContent ["data"]).ToString ());
				}else{
					newCrossword = JsonConvert.DeserializeObject<Crossword> (txt.text);
				}
				package.crossword [id] = newCrossword;
			}
			progress += package.crossword [id].solvedQuestion(false);
			progressTotal += package.crossword [id].totalQuestion(false);
			id++;
		}

		package.progress = Mathf.RoundToInt ((float)progress / progressTotal * 100);
		timeTrialOpen = package.progress >= 100;
		if (package.progress > 0) {
			DOTween.To (() => {
				return progressValue;
			}, x => {
				progressValue = x;
			}, package.progress, 0.4f);
		}
		// Everything in this callback waits until the bar has finished filling.
		progressBar.DOFillAmount ((float)package.progress / 100f, 0.3f).SetEase (Ease.Linear).OnComplete (delegate {
			if (package.progress >= 100) {
				// The rate panel is offered only while the "showRate" pref is 0, the global flag
				// allows it, and this is not an active event package.
				if (PlayerPrefs.GetInt ("showRate") == 0 && GlobalScript.Instance.showRate == true) {
					if (GlobalScript.Instance.eventAvailable == false || ((GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId) == false)) {
						StartCoroutine (CShowRate ());
					}
				}

				//update event progress
				if (GlobalScript.Instance.eventAvailable && (GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId)) {
					float eventProgress = 0;
					//update event progress
					foreach (Package pack in category.package) {
						eventProgress += pack.progress;
					}
					// Event progress is the mean of all package percentages in the category. For
					// example, 100, 100 and 50 give about 83.3, so 100 is reached only when every
					// package is at 100.
					float newProgress = eventProgress / category.package.Count;
					if (newProgress != GlobalScript.Instance.eventProgress) {
						GlobalScript.Instance.eventProgress = newProgress;
						// The "eventCleared" and "eventWardrobeShow" keys, each suffixed with the
						// event id, make sure the clear handling and the wardrobe panel run at
						// most once per event.
						if (newProgress == 100 && PlayerPrefs.GetInt ("eventCleared" + GlobalScript.Instance.eventId) == 0) { //event cleared!
							GlobalScript.Instance.eventCleared = true;
							PlayerPrefs.SetInt ("eventCleared" + GlobalScript.Instance.eventId, 1);
							if (GlobalScript.Instance.eventGiftId >= 0 && PlayerPrefs.GetInt ("eventGiftClaimed" + GlobalScript.Instance.eventGiftId) == 0 && PlayerPrefs.GetInt ("eventWardrobeShow"+GlobalScript.Instance.eventId) == 0) {
								StartCoroutine (CShowWardrobePanel (GlobalScript.Instance.eventGiftId));
								PlayerPrefs.SetInt ("eventWardrobeShow"+GlobalScript.Instance.eventId, 1);
							}
						}
					}
				}
			}

			//special time trial followup
			if (GlobalScript.Instance.eventAvailable && GlobalScript.Instance.eventId == 9 && categoryId == GlobalScript.Instance.eventId) {
				// For that one event id, package 0 checks bedug totals and package 1 checks
				// ketupat totals against their unlock counts. A pref key for each package keeps
				// the wardrobe panel to one showing.
				if (packageId == 0 && GlobalScript.Instance.totalBedug >= GlobalScript.Instance.unlockBedug && PlayerPrefs.GetInt ("timeTrialWardrobeShow1") == 0) {
					StartCoroutine (CShowWardrobePanel (GlobalScript.Instance.wardrobeBedugId));
					PlayerPrefs.SetInt ("timeTrialWardrobeShow1", 1);
				}else if (packageId == 1 && GlobalScript.Instance.totalKetupat >= GlobalScript.Instance.unlockKetupat && PlayerPrefs.GetInt ("timeTrialWardrobeShow2") == 0) {
					StartCoroutine (CShowWardrobePanel (GlobalScript.Instance.wardrobeKetupatId));
					PlayerPrefs.SetInt ("timeTrialWardrobeShow2", 1);
				}
			}
		});


		// Saves after any crosswords loaded above have been stored into the package.
		SavePlayerPrefs ();
		GenerateContent (package.crossword);
	}

	/// <summary>
	/// These coroutines wait until the target panel's singleton has been assigned before calling
	/// it.
	/// </summary>
	IEnumerator CShowRate ()
	{
		yield return new WaitUntil (() => RatePanel.Instance != null);
		RatePanel.Instance.ShowPanel ();
	}

	IEnumerator CShowWardrobePanel (int wardrobeId)
	{
		yield return new WaitUntil (() => WardrobeManager.Instance != null);
		WardrobeManager.Instance.ShowPanelId (wardrobeId);
	}

	IEnumerator CShowRewardPanel (int rewardType)
	{
		print ("coroutine reward panel");
		yield return new WaitUntil (() => RewardPanel.Instance != null);
		print ("instance reward panel udah ada");
		RewardPanel.Instance.ShowPanel (rewardType);
	}

	/// <summary>
	/// Editor context-menu command that writes all categories as JSON to categoryAll.json under
	/// persistentDataPath.
	/// </summary>
	[ContextMenu ("SaveJson")]
	void SaveJson ()
	{
		string dataPath = string.Empty;

		dataPath = Application.persistentDataPath + "/crosswords/" + "categoryAll" + ".json";

		string jsonData = JsonConvert.SerializeObject (GlobalScript.Instance.categories);
		File.WriteAllText (dataPath, jsonData);
	}

	public void SavePlayerPrefs ()
	{
		string jsonData = JsonConvert.SerializeObject (GlobalScript.Instance.categories);
		PlayerPrefs.SetString (GlobalScript.Instance.dataName, jsonData);
	}

	public void GenerateContent (List<Crossword> crosswords)
	{
		// Runs one step past the last crossword. That extra step adds the special time-trial
		// button after the level buttons.
		for (int i = 0; i <= crosswords.Count; i++) {

			if (i < crosswords.Count) {
				LevelButton lb = Instantiate (levelButton, panelLevel, false);

				int solvedQuestion = crosswords [i].solvedQuestion(false);
				int totalQuestion = crosswords [i].totalQuestion(false);
				bool isOpen;
				// A level is open if it is the first one, has any solved answer, or the level
				// before it is fully solved. For example, a previous level at 10 of 10 opens this
				// one.
				if (i == 0) { //paket pertama selalu terbuka
					isOpen = true;
				} else {
					if (crosswords [i].solvedQuestion(false) > 0) { //ada jawaban
						isOpen = true;
					} else if (crosswords [i - 1].solvedQuestion(false) == crosswords [i - 1].totalQuestion(false)) { //jawaban sebelumnya selesai
						isOpen = true;
					} else {
						isOpen = false;
					}
				}

				lb.id = i;
				lb.textTitle.text = crosswords [i].crossword_title;
				lb.isOpen = isOpen;
				lb.lockImage.SetActive (!isOpen);
				lb.playImage.SetActive (solvedQuestion == 0 && isOpen);
				lb.solvedQuestion = solvedQuestion;
				lb.totalQuestion = totalQuestion;

				float progress = (float)solvedQuestion / totalQuestion;
				Image progressBar = lb.progressBar;
				progressBar.fillAmount = 0;
				// The index is copied so each OnComplete callback sees its own crossword and not
				// the final value of i.
				int id = i;
				if (progress == 0) {
					lb.textProgress.gameObject.SetActive (false);
				} else {
					// Fill time scales with progress, for example 0.3 × 0.5 = 0.15 seconds at half
					// solved. Levels at 0 get no tween and no CheckLevelDone.
					progressBar.DOFillAmount (progress, 0.3f * progress).SetDelay (0.1f).SetEase (Ease.Linear).OnComplete (delegate {
						CheckLevelDone (lb, crosswords [id]);
					});
					lb.AnimateProgress ();
				}
			} else {
				//create special time trial button if exists
				if ((GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId) && GlobalScript.Instance.eventAvailable) {
					ttButton = Instantiate (timeTrialButton, panelLevel, false);
					ttButton.gameObject.SetActive (true);
					ttButton.textTitle.text = "Tantangan Spesial " + (GlobalScript.Instance.packageId + 1);
					ttButton.isSpecial = true;
					ttButton.ttEvent = GlobalScript.Instance.specialTimeTrialEvents [GlobalScript.Instance.packageId];
					ttButton.id = ttButton.ttEvent.id;
					print ("time trial open " + timeTrialOpen);
					// The time-trial button opens only when the whole package was at 100 percent
					// in GetDataFromResources.
					ttButton.isOpen = timeTrialOpen;
					ttButton.lockImage.SetActive (!timeTrialOpen);
					ttButton.playImage.SetActive (timeTrialOpen);
					ttButton.progressPanel.SetActive (false);
					Canvas.ForceUpdateCanvases ();
				}
			}
		}
		// Moves panelKado after every generated button among panelLevel's children.
		panelKado.transform.SetAsLastSibling ();
	}

	void CheckLevelDone (LevelButton lb, Crossword crossword)
	{
		int solvedQuestion = crossword.solvedQuestion(false);
		int totalQuestion = crossword.totalQuestion(false);
		// The counter shows only for published ("Y") crosswords that are partly solved. The check
		// mark shows only for fully solved ones.
		lb.textProgress.gameObject.SetActive (crossword.published == "Y" && solvedQuestion > 0 && solvedQuestion < totalQuestion);
		lb.checkImage.SetActive (solvedQuestion == totalQuestion);
		lb.checkImage.transform.DOScale (0f, 0.2f).From ().SetEase (Ease.OutBack);
		print ("level done");
	}

	// Update is called once per frame
	void Update ()
	{
		if (int.Parse (textProgress.text) != progressValue) {
			textProgress.text = progressValue.ToString ();
		}	
	}
}
