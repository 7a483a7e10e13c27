/*
 * Pops up a notice on scene start while the event end date has not passed and GlobalScript allows
 * it. It fades the overlay in from transparent and slides the child panel up from y -1280. Closing
 * reverses both, then restores position and alpha so the next show tweens back to them, and clears
 * GlobalScript.Instance.panelActive when the slide ends.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Purchasing;
using DG.Tweening;
using cakman;

public class BonusPulsaPanel : MonoBehaviour {

	public static BonusPulsaPanel Instance;
	public GameObject notifPanel;
	public UDateTime eventEndTime;

	Image overlayImage;
	Transform panel;

	void Start () {
		Instance = this;
		overlayImage = notifPanel.GetComponent<Image>();
		panel = notifPanel.transform.GetChild(0);

		// Only dates are compared, so with an end of the 10th at 09:00 the panel still shows at
		// 23:00 that day.
		if (DateTime.Now.Date <= eventEndTime.dateTime.Date && GlobalScript.Instance.showBonusPulsa) {
			ShowPanel();
		}
    }

    // Update is called once per frame
    void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && notifPanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel () {
		GlobalScript.Instance.panelActive = true;
        notifPanel.SetActive(true);
		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f).From();
		panel.DOComplete();
		panel.DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);
	}

	public void ClosePanel () {
        Vector3 pos = panel.localPosition;
        float currentAlpha = overlayImage.color.a;

		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f);
		panel.DOComplete();        
		panel.DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			notifPanel.SetActive(false);
			panel.localPosition = pos;
			overlayImage.color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});

		// Set at once, not in the slide callback, so a later Start finds it false and skips
		// ShowPanel.
		GlobalScript.Instance.showBonusPulsa = false;
	}

	public void OnClick_Follow () {
		Application.OpenURL("https://www.facebook.com/examplegame/");
		ClosePanel();
	}
}
