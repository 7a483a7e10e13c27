/*
 * Shows a locked-content notice telling the player what to finish to unlock a menu or a time-trial
 * level. Start registers the Instance and caches the panel's overlay Image and first child, which
 * ShowPanel and ClosePanel fade and slide. Each Open method writes its message and then calls
 * ShowPanel, and Escape closes the panel while it is active.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;

public class TimeTrialPanel : MonoBehaviour {
	public static TimeTrialPanel Instance;
	public GameObject timeTrialPanel;
	public Text infoText;

	private Image overlayImage;
	private Transform panel;

	void Start ()
	{
		Instance = this;
		overlayImage = timeTrialPanel.GetComponent<Image>();
		panel = timeTrialPanel.transform.GetChild (0);
	}

	void Update()
	{
		if (Input.GetKeyUp (KeyCode.Escape)&&timeTrialPanel.activeInHierarchy) 
		{
			ClosePanel ();
		}
	}

	public void OpenMenuWarning()
	{
		string title=GlobalScript.Instance.categories[0].category_title+" 1";
		infoText.text="Buka dengan menyelesaikan " + title;

		ShowPanel ();
	}

	public void OpenLevelWarning()
	{
		if (GlobalScript.Instance.selectedTimeTrialEvent.isSpecial == false) 
		{
			int categoryId = GlobalScript.Instance.selectedTimeTrialEvent.checkPointCategoryId;
			string title=GlobalScript.Instance.categories[categoryId].category_title;
			// The text " 1" is added to the category title only for time trial 0.
			if(GlobalScript.Instance.selectedTimeTrialId==0){title=title+" 1";}
			infoText.text="Buka dengan menyelesaikan " + title;
		}
		else 
		{
			//menu is special
			int packageId=LevelManager.Instance!=null ? GlobalScript.Instance.packageId : GlobalScript.Instance.selectedTimeTrialEvent.checkPointPackageId;
			infoText.text="Buka dengan menyelesaikan Hidangan Spesial " + (packageId+1);
		}

		ShowPanel ();
	}

	public void ShowPanel ()
	{
		GlobalScript.Instance.panelActive = true;

		timeTrialPanel.SetActive (true);
		overlayImage.DOComplete (true);
		overlayImage.DOFade (0, 0.2f).From ();

		panel.DOComplete (true);
		// Slides in from local y -1280, snapping to whole units. The running tween is completed
		// first so that the rest position is correct.
		panel.DOLocalMoveY (-1280, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0);
	}

	public void ClosePanel()
	{
		overlayImage.DOComplete (true);
		overlayImage.DOFade (0, 0.2f);

		panel.DOComplete (true);
		// The rest position and colour are saved, once a slide still running has finished, so the
		// panel can be put back after hiding.
		Vector3 pos = timeTrialPanel.transform.GetChild (0).localPosition;
		Color c = timeTrialPanel.GetComponent<Image> ().color;
		float currentAlpha = c.a;
		// When the slide-out ends, the panel is hidden, put back at its saved position and colour,
		// and panelActive is cleared.
		panel.DOLocalMoveY (-1280, 0.2f, true).SetEase(Ease.InBack).SetDelay(0).OnComplete(() => {
			timeTrialPanel.SetActive(false);
			panel.localPosition=pos;

			overlayImage.color = new Color (0f, 0f, 0f, c.a);

			GlobalScript.Instance.panelActive=false;
		});
	}
}
