/*
 * Shows a popup that counts down the recharge timer kept on GlobalScript and lets the player claim
 * bonusLontong coins once it reaches zero. Start and Update keep the icon and isReady in step with
 * the timer, and Update also relabels the claim button while the popup is open. ShowPanel and
 * ClosePanel slide and fade the popup with DOTween. A successful claim adds coins, flies coin
 * sprites to the header, resets the timer to rechargeInterval and closes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine.Advertisements;

public class RechargePanel : MonoBehaviour {

	public static RechargePanel Instance;
	public GameObject rechargePanel;
	public Text timerText, claimButtonText;
	public Image rechargeIcon;
	public Sprite rechargeWait, rechargeReady;
	public bool isReady;

	public GameObject coinIconHeader, coinObject;
	public int bonusLontong = 3;

	void Start () {
		rechargeIcon.sprite = GlobalScript.Instance.rechargeTimer <= 0 ? rechargeReady : rechargeWait;
		isReady = GlobalScript.Instance.rechargeTimer <= 0;
	}

	void Update () {
		if(rechargePanel.activeInHierarchy) {
			timerText.text = GlobalScript.Instance.rechargeTimer.FormatTimeHMS();
			// The label comes from the first threshold the timer does not exceed; a timer of 1000
			// passes 900 and lands in the 7200 branch.
			if(GlobalScript.Instance.rechargeTimer <= 0) {
				claimButtonText.text = "MINTA LONTONG!";
			}
			else if(GlobalScript.Instance.rechargeTimer <= 900) {
				claimButtonText.text = "EMOSI BANGET";
			}
			else if(GlobalScript.Instance.rechargeTimer <= 7200) {
				claimButtonText.text = "MULAI EMOSI...";
			}
			else if(GlobalScript.Instance.rechargeTimer <= 10800) {
				claimButtonText.text = "MULAI KESEL...";
			}
			else {
				claimButtonText.text = "MASIH SABAR...";
			}

			if(Input.GetKeyUp (KeyCode.Escape)) {
				ClosePanel();
			}
		}
		// This runs even while the popup is hidden, so the icon turns ready as soon as the timer
		// hits zero; isReady stops the sprite from being reassigned every frame.
		if(GlobalScript.Instance.rechargeTimer <= 0 && !isReady) {
			isReady = true;
			rechargeIcon.sprite = rechargeReady;
		}
	}

	public void ShowPanel() {
		// From() animates from the given value to the current one, so running tweens are finished
		// first to make the current position and alpha the resting ones.
		rechargePanel.GetComponent<Image>().DOComplete();
        rechargePanel.transform.GetChild(0).DOComplete();
		GlobalScript.Instance.panelActive = true;
		rechargePanel.SetActive(true);

        rechargePanel.GetComponent<Image>().DOFade(0.0f, 0.2f).From();
        rechargePanel.transform.GetChild(0).DOLocalMoveY(-1000, 0.2f).From().SetEase(Ease.OutBack).SetDelay(0);

        if(GlobalScript.Instance.rechargeTimer <= 0) {
			claimButtonText.text = "MINTA LONTONG!";
		}
		else if(GlobalScript.Instance.rechargeTimer <= 900) {
			claimButtonText.text = "EMOSI TINGKAT TINGGI";
		}
		else if(GlobalScript.Instance.rechargeTimer <= 7200) {
			claimButtonText.text = "MULAI EMOSI...";
		}
		else if(GlobalScript.Instance.rechargeTimer <= 10800) {
			claimButtonText.text = "MULAI KESEL...";
		}
		else {
			claimButtonText.text = "MASIH SABAR...";
		}
	}

	public void ClosePanel() {
        rechargePanel.GetComponent<Image>().DOComplete();
        rechargePanel.GetComponent<Image>().DOFade(0.0f, 0.2f);

        rechargePanel.transform.GetChild(0).DOComplete();
        // Position and alpha are captured, once a tween still running has finished, before
        // animating out and restored after hiding, so the next From() tween in ShowPanel starts
        // from the resting layout.
        Vector3 pos = rechargePanel.transform.GetChild(0).localPosition;
        float currentAlpha = rechargePanel.GetComponent<Image>().color.a;
        rechargePanel.transform.GetChild(0).DOLocalMoveY(-1000, 0.2f).SetEase(Ease.InBack).SetDelay(0).
            OnComplete(() =>
            {
                rechargePanel.SetActive(false);
                rechargePanel.transform.GetChild(0).localPosition = pos;
                rechargePanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, currentAlpha);
                GlobalScript.Instance.panelActive = false;
            });
	}

	public void OnClick_Claim() {
		// Only a zero or negative timer pays out, and taps before that do nothing. The timer is
		// reset to rechargeInterval, and the icon and isReady return to waiting, before the popup
		// closes.
		if(GlobalScript.Instance.rechargeTimer <= 0) {
			ShowCoinEffectIcon(coinObject, bonusLontong, 0.6f);
			GlobalScript.Instance.AddCoin(bonusLontong);
			SoundEffectsHelper.Instance.MakePurchaseSound();
			GlobalScript.Instance.rechargeTimer = GlobalScript.Instance.rechargeInterval;
			rechargeIcon.sprite = rechargeWait;
			isReady = false;

			AnalyticsManager.Instance.LogRechargeClaim();

			ClosePanel();
		}
	}

	public void ShowCoinEffectIcon(GameObject effect, int value, float duration) {
		for(var a = 0; a < value; a++) {
			var effectObject = Instantiate(effect, transform, false);
			effectObject.transform.position = effect.transform.position;
			effectObject.SetActive(true);

			// Each flight is shortened by a random 0 to 0.2 seconds so the coins land staggered;
			// with duration 0.6, each takes between 0.4 and 0.6 seconds, and each copy is
			// destroyed on arrival. A value of zero or less spawns nothing.
			effectObject.transform.DOMove(coinIconHeader.transform.position, duration - UnityEngine.Random.Range(0f, 0.2f), false)
			.SetRelative(false).
				OnComplete(() => {
					Destroy(effectObject.gameObject);
				});
		}
	}
}
