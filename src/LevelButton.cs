/*
 * Drives one crossword level tile. A click on an open tile sets GlobalScript.crosswordId and loads
 * the Gameplay scene. AnimateProgress tweens progressValue up to solvedQuestion, and Update copies
 * each new value into the label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LevelButton : MonoBehaviour
{
	public int id;
	public Button thisButton;
	public Text textTitle;
	public Text textProgress;
	public Transform panelCabe;
	public GameObject lockImage;
	public GameObject checkImage;
	public GameObject playImage;
	public Image progressBar;

	public bool isOpen;
	public int solvedQuestion;
	public int totalQuestion;
	private int progressValue;
	private int progressAnimateValue;

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		// The label is rewritten only on frames where the tweened value has changed.
		if (progressAnimateValue != progressValue) {
			progressAnimateValue = progressValue;
			textProgress.text = progressAnimateValue + "/" + totalQuestion;
		}
	}

	public void OnClick ()
	{
		if (isOpen) {
			SoundEffectsHelper.Instance.MakeButtonSound ();
			GlobalScript.Instance.crosswordId = id;
			SceneManager.LoadScene ("Gameplay");
		} else {
			SoundEffectsHelper.Instance.MakeButtonOffSound ();
		}
	}

	public void AnimateProgress ()
	{
		// Resetting to 0 makes the next Update rewrite the label whenever progressValue is not 0.
		progressAnimateValue = 0;
		// The tween length scales with the solved fraction. For example, 3 of 12 solved gives 0.25
		// × 0.4 = 0.1 seconds.
		float endAmount = (float)solvedQuestion / totalQuestion;
		DOTween.To (() => {
			return progressValue;
		}, x => {
			progressValue = x;
		}, solvedQuestion, endAmount * 0.4f);
	}
}
