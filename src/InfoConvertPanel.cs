/*
 * Shows a conversion notice whose icon matches a given currency. Its check button closes the
 * notice and loads the SelectLevelTimeTrial scene. It uses the fade-and-slide open and close of
 * the other modal panels, with GlobalScript.Instance.panelActive raised while it is up.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Purchasing;
using DG.Tweening;
using cakman;

public class InfoConvertPanel : MonoBehaviour {

	public static InfoConvertPanel Instance;
	public GameObject convertPanel;

	public Image iconMerdeka;
	Image overlayImage;
	Transform panelTransform;

	void Start () {
		Instance = this;
		overlayImage = convertPanel.GetComponent<Image>();
		panelTransform = convertPanel.transform.GetChild(0);
    }

    // Update is called once per frame
    void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && convertPanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel (Currency cur) {
		// The enum's integer value indexes currencySprites directly, so the array needs an entry
		// at each Currency value's integer. A value past its end throws before the panel opens.
		iconMerdeka.sprite = GlobalScript.Instance.currencySprites[(int)cur];

		GlobalScript.Instance.panelActive = true;
        convertPanel.SetActive(true);
		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f).From();
		panelTransform.DOComplete();
		panelTransform.DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);
	}

	public void ClosePanel () {
        Vector3 pos = panelTransform.localPosition;
        float currentAlpha = overlayImage.color.a;

		overlayImage.DOComplete();
		overlayImage.DOFade(0f, 0.2f);
		panelTransform.DOComplete();        
		panelTransform.DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			convertPanel.SetActive(false);
			panelTransform.localPosition = pos;
			overlayImage.color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});
	}

	public void OnClick_Check () {
		ClosePanel();
		SceneManager.LoadScene("SelectLevelTimeTrial");
	}
}
