/*
 * Asks the player to rate the app, showing a character dressed in the selected wardrobe skin and
 * hat. Start launches SetWardrobe to dress it once the Spine skeleton exists. Both answers store
 * showRate=1 in PlayerPrefs and close. Closing clears GlobalScript.Instance.showRate at once and
 * panelActive when the slide ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Purchasing;
using DG.Tweening;
using cakman;

public class RatePanel : MonoBehaviour {

	public static RatePanel Instance;
	public GameObject ratePanel;

	public GameObject currentSolmeLio;
	public Transform solmeLioT;
	public Spine.Unity.SkeletonAnimation solmeLioSpineAnimation;
	

	Image overlayImage;
	Transform panel;

	void Start () {
		Instance = this;
		overlayImage = ratePanel.GetComponent<Image>();
		panel = ratePanel.transform.GetChild(0);

		StartCoroutine( SetWardrobe());
    }

    // Update is called once per frame
    void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && ratePanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel () {
		AnalyticsManager.Instance.LogRatePopUp();

		GlobalScript.Instance.panelActive = true;
        ratePanel.SetActive(true);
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
			ratePanel.SetActive(false);
			panel.localPosition = pos;
			overlayImage.color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});

		GlobalScript.Instance.showRate = false;
	}

	public void OnClick_No () {
		PlayerPrefs.SetInt("showRate", 1);
		ClosePanel();
	}

	public void RateUs () {
		Application.OpenURL("market://details?id=com.example.quizgame");
		AnalyticsManager.Instance.LogRateYes();
		PlayerPrefs.SetInt("showRate", 1);
		ClosePanel();
	}

	/// <summary>
	/// ContextMenu lists this in the component's Inspector menu, setting the stored showRate back
	/// to 0.
	/// </summary>
	[ContextMenu("Reset Rate Pref")]
	public void ResetRatePref() {
		PlayerPrefs.SetInt("showRate", 0);
	}

	public IEnumerator SetWardrobe () {
		// Polls each frame until skeleton is non-null, so the skin calls below never run on a null
		// skeleton.
		yield return new WaitUntil(() => solmeLioSpineAnimation.skeleton != null);

		// Indexes wardrobes with selectedWardrobeId, so that id must be a valid index by the time
		// the skeleton appears.
		solmeLioSpineAnimation.skeleton.SetSkin(WardrobeManager.Instance.wardrobes[WardrobeManager.Instance.selectedWardrobeId].skinName);
		solmeLioSpineAnimation.GetComponent<AtlasRegionAttacher>().SetAttachment(WardrobeManager.Instance.selectedHatAttachment);
		// Resets slots to the setup pose so their attachments come from the newly set skin and
		// hat.
		solmeLioSpineAnimation.skeleton.SetSlotsToSetupPose();
	}
}
