/*
 * Spawns a tappable bonus coin at checkpoints of accumulated play time and pays one coin when it
 * is tapped. Update adds time only while no panel is open, and ShowCoin places and pops in the
 * coin. HideCoin shrinks it away after five seconds unless OnClick_Coin cancels it and flies the
 * coin to the counter. The timer and checkpoint live on GlobalScript, so they carry over between
 * scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BonusCoinScript : MonoBehaviour {

	public Transform bonusPanel;
	public Transform coinText;
	public GameObject lontongCoin;

	public float timer;
	public float checkPointTime;

	private RectTransform panelRectTransform;
	public float panelWidth;
	public float panelHeight;

	public string ticker;

	private bool isFlying;

	// Use this for initialization
	void Start () {
		lontongCoin.SetActive(false);
		 panelRectTransform = bonusPanel.GetComponent<RectTransform>();
		 panelWidth = panelRectTransform.rect.width;
		 panelHeight = panelRectTransform.rect.height;

	}
	
	// Update is called once per frame
	void Update () {
		if(!GlobalScript.Instance.panelActive)
			GlobalScript.Instance.bonusCoinTimer += Time.deltaTime;
		// Checkpoints cycle 180, 480, 900 seconds, and the timer resets only after 900. For
		// example, the timer passes 180, a coin shows and the checkpoint becomes 480 while the
		// timer keeps counting.
		if(GlobalScript.Instance.bonusCoinTimer >= GlobalScript.Instance.bonusCoinCheckPoint) {
			ShowCoin ();
			if(GlobalScript.Instance.bonusCoinCheckPoint == 180) {
				GlobalScript.Instance.bonusCoinCheckPoint = 480;
			}
			else if(GlobalScript.Instance.bonusCoinCheckPoint == 480) {
				GlobalScript.Instance.bonusCoinCheckPoint = 900;
			}
			else if(GlobalScript.Instance.bonusCoinCheckPoint == 900) {
				GlobalScript.Instance.bonusCoinTimer = 0;
				GlobalScript.Instance.bonusCoinCheckPoint = 180;
			}
		}
	}

	void ShowCoin() {

		SoundEffectsHelper.Instance.MakeNotEnoughCoinSound();

  		// Picks a point with a 50-unit margin, shifted to a centre origin. With a width of 400,
  		// the range is 50 to 350 minus 200, so x falls between -150 and 150.
  		float randomWidth = Random.Range(50, panelWidth-50) - (panelWidth/2);
  		float randomHeight = Random.Range(50, panelHeight-50) - (panelHeight/2);

  		Vector3 position = new Vector3 (randomWidth, randomHeight, 0);

  		lontongCoin.transform.localPosition = position;
  		// The scale is reset first because From() tweens from 0 back to the current scale, and the
  		// last hide left it at 0.
  		lontongCoin.transform.localScale = Vector3.one;

  		lontongCoin.SetActive(true);

  		lontongCoin.transform.DOScale(0f, 0.4f).From().SetEase(Ease.OutBack).OnComplete(()=>{
  			StartCoroutine(HideCoin());
  		});
	}

	IEnumerator HideCoin() {
		yield return new WaitForSeconds(5);

  		lontongCoin.transform.DOScale(0f, 0.4f).SetEase(Ease.InBack).OnComplete(()=>{
  			lontongCoin.SetActive(false);
  		});
	}


	public void OnClick_Coin() {

		// A coin already flying to the counter pays once, so further taps are ignored.
		if (isFlying) return;
		isFlying = true;

		// Stops the pending HideCoin so the tapped coin is not shrunk away mid-flight.
		StopAllCoroutines();

		SoundEffectsHelper.Instance.MakePurchaseSound();

		lontongCoin.transform.DOMove(coinText.transform.position, Random.Range(0.2f, 0.6f)).SetDelay(Random.Range(0f, 0.5f)).SetEase(Ease.InBounce).OnComplete(()=>{
			lontongCoin.SetActive(false);
			GlobalScript.Instance.AddCoin(1);
			isFlying = false;
		});
	}

	public void SaveTimer() {
		// Only writes the value; it is not read back anywhere in this class.
		PlayerPrefs.SetFloat("bonusCoinTimer", GlobalScript.Instance.bonusCoinTimer);
	}
}
