/*
 * Handles a package tile on the category screen. When the tile is open, a click stores the
 * package, its index, its category and the scroll position in GlobalScript and loads SelectLevel.
 * For the time-trial event category, the first opening of package 1 or 2 is also recorded in
 * PlayerPrefs and a scheduled local notification is cancelled. A locked tile hands itself to
 * PackagePanelTimer before unlockTime and to PackagePanel after it. Those panels can then call
 * OpenButton, which unlocks the tile and saves the categories.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PackageButton : MonoBehaviour
{
	public int id;
	public int categoryId;
	public Button button;
	public Sprite buttonOpen;
	public Sprite buttonLock;
	public Sprite giftGrey;
	public Sprite giftColor;
	public Text textTitle;
	public Text textProgress;
	public Text textGift;
	public GameObject lockIcon;
	public GameObject lockIcon2;
	public GameObject solvedIcon;
	public GameObject playIcon;
	public Image outerRing;
	public GameObject innerCircle;
	public bool isOpen;
	public Package package;
	public System.DateTime unlockTime;

	// Use this for initialization
	void Start ()
	{

	}

	public void OnClick ()
	{
		if (isOpen) {
			SoundEffectsHelper.Instance.MakeButtonSound ();
			GlobalScript.Instance.packageId = id;
			// category_id is one-based text. For example, "3" becomes index 2.
			GlobalScript.Instance.categoryId = int.Parse (package.category_id) - 1;
			GlobalScript.Instance.selectedPackage = package;
			GlobalScript.Instance.latestScrollPos = CategoryManager.Instance.scrollRect.verticalNormalizedPosition;
			SceneManager.LoadScene ("SelectLevel");

			// LoadScene takes effect after this frame, so the pref and notification updates below
			// still run.
			if (GlobalScript.Instance.timeTrialEventId == categoryId) {
				if (id == 1 && PlayerPrefs.GetInt ("openEdisiSpesial2" + GlobalScript.Instance.timeTrialEventId) == 0) {
					PlayerPrefs.SetInt ("openEdisiSpesial2" + GlobalScript.Instance.timeTrialEventId, 1);
					LocalNotification.CancelNotification (42);
				}
				if (id == 2 && PlayerPrefs.GetInt ("openEdisiSpesial3" + GlobalScript.Instance.timeTrialEventId) == 0) {
					PlayerPrefs.SetInt ("openEdisiSpesial3" + GlobalScript.Instance.timeTrialEventId, 1);
					LocalNotification.CancelNotification (43);
				}
			}
		} else {
			if (System.DateTime.Now >= unlockTime) {
				SoundEffectsHelper.Instance.MakeButtonOffSound ();
				PackagePanel.Instance.package = package;
				// Passes this button to the panel so it can call OpenButton on the same tile.
				PackagePanel.Instance.packageButton = this.gameObject.GetComponent<PackageButton> ();
				PackagePanel.Instance.ShowPanel ();
			} else {
				SoundEffectsHelper.Instance.MakeButtonOffSound ();
				PackagePanelTimer.Instance.package = package;
				PackagePanelTimer.Instance.packageButton = this.gameObject.GetComponent<PackageButton> ();
				PackagePanelTimer.Instance.ShowPanel ();
			}
		}
	}

	public void OpenButton ()
	{
		lockIcon.SetActive (false);
		playIcon.SetActive (true);
		button.image.sprite = buttonOpen;
		isOpen = true;
		// Marks the package open in GlobalScript.categories, using the parsed package title as the
		// package index, so the saved JSON keeps the unlock.
		GlobalScript.Instance.categories [int.Parse (package.category_id) - 1].package [int.Parse (package.package_title)].isOpen = true;
		SavePlayerPrefs ();
	}

	void SavePlayerPrefs ()
	{
		string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject (GlobalScript.Instance.categories);
		PlayerPrefs.SetString (GlobalScript.Instance.dataName, jsonData);
	}

}
