/*
 * Offers to open a package once GlobalScript's gift count reaches the package's giftOpen
 * requirement. ShowPanel writes the requirement into giftText, opens the modal with the shared
 * fade and slide, and rebuilds layout so the new text is sized at once. OnClick_GiftOpen either
 * opens the package, logs analytics and closes, or only plays a refusal sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using DG.Tweening;
using cakman;

public class PackagePanel : MonoBehaviour {

	public static PackagePanel Instance;
	public GameObject packagePanel;
	public Text infoText;
	public Text giftText;
	public Button giftButton;	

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
		giftText.text = package.giftOpen.ToString();

		GlobalScript.Instance.panelActive = true;
		// Turning it off then on re-runs enable logic even when the panel is already open.
		packagePanel.SetActive(false);
        packagePanel.SetActive(true);
		packagePanel.GetComponent<Image>().DOComplete();
		packagePanel.GetComponent<Image>().DOFade(0f, 0.2f).From();
		packagePanel.transform.GetChild(0).DOComplete();
		packagePanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);

		Canvas.ForceUpdateCanvases();
        giftText.gameObject.SetActive(false);
        giftText.gameObject.SetActive(true);
        giftText.transform.parent.gameObject.SetActive(false);
        giftText.transform.parent.gameObject.SetActive(true);

		// Rebuilds the layout now instead of at frame end, starting from the RectTransform on this
		// object or a parent.
		LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
	}

	public void ClosePanel () {
		packagePanel.GetComponent<Image>().DOComplete();
		packagePanel.GetComponent<Image>().DOFade(0f, 0.2f);
		packagePanel.transform.GetChild(0).DOComplete();        
        Vector3 pos = packagePanel.transform.GetChild(0).localPosition;
        float currentAlpha = packagePanel.GetComponent<Image>().color.a;
		packagePanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			packagePanel.SetActive(false);
			packagePanel.transform.GetChild(0).localPosition = pos;
			packagePanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;

		});
	}

	public void OnClick_GiftOpen () {
		// Equal counts pass: 5 against a giftOpen of 5 opens it, while 4 plays the off sound and
		// leaves the panel up.
		if (GlobalScript.Instance.giftCurrent >= package.giftOpen) {
			SoundEffectsHelper.Instance.MakeButtonSound();
			package.isOpen = true;
			packageButton.OpenButton();
			AnalyticsManager.Instance.LogOpenEdition();
			// GetInt gives 0 for an unset key, so this logs while the pref is unset or 0.
			if (GlobalScript.Instance.eventAvailable && packageButton.package.package_id.In(GlobalScript.Instance.eventPackageId) && PlayerPrefs.GetInt(AnalyticsManager.Instance.prefFirstUnlockEvent) == 0) 
				AnalyticsManager.Instance.LogFirstUnlockEvent();
			ClosePanel ();
		} else {
			SoundEffectsHelper.Instance.MakeButtonOffSound();
		}
	}
}
