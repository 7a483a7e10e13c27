using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using cakman;

/// <summary>
/// Opens only over the wardrobe, which raises panelActive itself and clears it when it closes, so
/// closing this panel leaves the flag raised.
/// </summary>
public class CoinWarningPanel : MonoBehaviour {

	public static CoinWarningPanel Instance;
	public GameObject warningPanel;

	Image overlayImage;
	Transform panel;

	void Start () {
		Instance = this;
		overlayImage = warningPanel.GetComponent<Image>();
		panel = warningPanel.transform.GetChild(0);
    }

    // Update is called once per frame
    void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && warningPanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel () {
		GlobalScript.Instance.panelActive = true;
        warningPanel.SetActive(true);
		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f).From();
		panel.DOComplete();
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
			// Hiding happens only after the slide-out, so the panel stays active and Back keeps
			// working during the 0.2 s close.
			warningPanel.SetActive(false);
			panel.localPosition = pos;
			overlayImage.color = new Color(0, 0, 0, currentAlpha);
		});
	}
}
