using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using cakman;

/// <summary>
/// Same slide-in dialog as the other panels; notifText and challengeId are set by callers before
/// ShowPanel.
/// </summary>
public class ChallengeNotifPanel : MonoBehaviour {

	public static ChallengeNotifPanel Instance;
	public GameObject notifPanel;

	public int challengeId;

	public Text notifText;

	Image overlayImage;
	Transform panel;

	void Awake () {
		Instance = this;
		overlayImage = notifPanel.GetComponent<Image>();
		panel = notifPanel.transform.GetChild(0);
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
		// DOComplete finishes any running close tween first, so its onComplete cannot hide the
		// panel we are opening.
		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f).From();
		panel.DOComplete();
		// From() tweens from 1280 units below up to the current position, which must be the
		// resting one restored on close.
		panel.DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);
	}

	public void ClosePanel () {
		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f);
		panel.DOComplete();        
        // Read once a slide still running has finished, so they are the resting values.
        Vector3 pos = panel.localPosition;
        float currentAlpha = overlayImage.color.a;
		panel.DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			notifPanel.SetActive(false);
			panel.localPosition = pos;
			overlayImage.color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});
	}

	public void OnClick_Play () {
		// The notice is left open by the scene change, so the flag it raised is cleared here.
		GlobalScript.Instance.panelActive = false;
		SceneManager.LoadScene("SelectLevelTimeTrial");
	}
}
