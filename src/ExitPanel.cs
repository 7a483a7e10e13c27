/*
 * Confirms quitting with a modal that fades its overlay in and slides its first child up from y
 * -1280. It closes on Escape or a button, and ExitApp quits. GlobalScript.Instance.panelActive is
 * raised on show and cleared in the close slide's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class ExitPanel : MonoBehaviour
{
	public static ExitPanel Instance;

	public GameObject exitPanel;    

	void Start () {
		Instance = this;        
    }
    
    void Update () {
		if (Input.GetKeyUp(KeyCode.Escape) && exitPanel.activeInHierarchy) {
			ClosePanel();
		}
	}

	public void ShowPanel () {
		GlobalScript.Instance.panelActive = true;

		exitPanel.SetActive(true);
		// DOComplete snaps any tween still running to its end first, so From() tweens toward the
		// resting alpha and position rather than a half-faded one.
		exitPanel.GetComponent<Image>().DOComplete();
		exitPanel.GetComponent<Image>().DOFade(0f, 0.2f).From();
		exitPanel.transform.GetChild(0).DOComplete();
		exitPanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0f);
	}

	public void ClosePanel () {
		// Completing first means the alpha and position read next are final values, not mid-tween
		// ones; a close still running puts back its resting values as it completes.
		exitPanel.GetComponent<Image>().DOComplete();
		exitPanel.GetComponent<Image>().DOFade(0f, 0.2f);
		exitPanel.transform.GetChild(0).DOComplete();
		var currentAlpha = exitPanel.GetComponent<Image>().color.a;
		Vector3 pos = exitPanel.transform.GetChild(0).localPosition;
		exitPanel.transform.GetChild(0).DOLocalMoveY(-1280f, 0.2f).SetEase(Ease.InBack).SetDelay(0f).OnComplete(() => {
			exitPanel.SetActive(false);
			exitPanel.transform.GetChild(0).localPosition = pos;
			exitPanel.GetComponent<Image>().color = new Color(0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});
	}

	public void ExitApp () {
		// Application.Quit has no effect in the Editor.
		Application.Quit();
	}
}
