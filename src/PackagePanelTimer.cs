/*
 * Tells the player how many days remain before a package unlocks, and carries the same gift-count
 * open action as PackagePanel. ShowPanel fills the countdown from packageButton.unlockTime and
 * opens with the shared fade and slide. Closing reverses it and clears
 * GlobalScript.Instance.panelActive when the slide ends.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using cakman;

public class PackagePanelTimer : MonoBehaviour {

	public static PackagePanelTimer Instance;
	public GameObject packagePanel;
	public Text infoText;

	public Package package;
	public PackageButton packageButton;

	void Start () {
		Instance = this;
	}

	void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && packagePanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel () {
		// Both sides drop the time of day, so the difference is whole days. An unlock on the 10th
		// seen on the 7th gives 3, and a past date gives a negative count.
		int totalDays = (int)(packageButton.unlockTime.Date - DateTime.Now.Date).TotalDays;
		infoText.text = "Terbuka dalam " + totalDays + " hari lagi";

		GlobalScript.Instance.panelActive = true;
		packagePanel.SetActive(true);
		packagePanel.GetComponent<Image>().DOComplete();
		packagePanel.GetComponent<Image>().DOFade(0f, 0.2f).From();
		packagePanel.transform.GetChild(0).DOComplete();
		packagePanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);
	}

	public void ClosePanel () {
        Vector3 pos = packagePanel.transform.GetChild(0).localPosition;
        float currentAlpha = packagePanel.GetComponent<Image>().color.a;

		packagePanel.GetComponent<Image>().DOComplete();
		packagePanel.GetComponent<Image>().DOFade(0f, 0.2f);
		packagePanel.transform.GetChild(0).DOComplete();        
		packagePanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			packagePanel.SetActive(false);
			packagePanel.transform.GetChild(0).localPosition = pos;
			packagePanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;

		});
	}

	public void OnClick_GiftOpen () {
		// Opens when giftCurrent is at least giftOpen; otherwise only the off sound plays and the
		// panel stays open.
		if (GlobalScript.Instance.giftCurrent >= package.giftOpen) {
			SoundEffectsHelper.Instance.MakeButtonSound();
			package.isOpen = true;
			packageButton.OpenButton();
			AnalyticsManager.Instance.LogOpenEdition();
			// An unset pref reads as 0 here, so it counts as not yet logged.
			if (GlobalScript.Instance.eventAvailable && packageButton.package.package_id.In(GlobalScript.Instance.eventPackageId) && PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUnlockEvent) == 0) 
				AnalyticsManager.Instance.LogFirstUnlockEvent();
			ClosePanel ();
		} else {
			SoundEffectsHelper.Instance.MakeButtonOffSound();
		}
		
	}
}
