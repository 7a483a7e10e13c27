/*
 * Sets up the gold gift button and its reward panel for the package selected in GlobalScript.
 * Start picks the reward list to show, fills the reward slots and sets the button state from
 * package progress and the claimed flag. The open sequence plays a Spine animation and then shows
 * the panel. Claiming grants the rewards once, saves, and closes the panel with a tween. ShowPanel
 * and ClosePanel both write GlobalScript.panelActive, and ClosePanel restores the panel layout
 * that ShowPanel's From tweens animate towards.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class RewardObject
{
	/// <summary>
	/// Root of one reward slot; it stays hidden until Start activates it for a reward that is
	/// shown.
	/// </summary>
	public GameObject rewardObject;
	public Image rewardIcon;
	public Text rewardText;
}

public class GoldGiftScript : MonoBehaviour
{
	[Header ("Panel Button")]
	public GameObject lockIcon;
	public GameObject lightEffect;
	public Image giftImage;
	public Sprite giftLocked;
	public Sprite giftReady;
	public Sprite giftClaimed;
	[Header ("Panel Spine")]
	public GameObject giftPanel;
	public SkeletonGraphic giftSpine;
	public Spine.AnimationState spineAnimationState;
	public Spine.Skeleton skeleton;
	public string giftOpenAnimationName;
	[Header ("Panel Reward")]
	public Text infoText;
	public int rewardDefaultValue;
	/// <summary>
	/// Special rewards for packageId 0; any other packageId uses rewardsPackage2.
	/// </summary>
	public List<TTReward> rewardsPackage1;
	public List<TTReward> rewardsPackage2;
	/// <summary>
	/// Slots are filled by index, so this list must be at least as long as the chosen special
	/// reward list.
	/// </summary>
	public List<RewardObject> rewardObjects;
	public RewardObject rewardJasObject;
	/// <summary>
	/// A wardrobe panel opens for this id on claim only when it is above zero and packageId is 1.
	/// </summary>
	public int rewardJasId;
	public GameObject rewardPanel;
	public GameObject coinIconHeader;
	public GameObject coinObject;

	void Start ()
	{
		string info;
		//check event/special reward
		if (GlobalScript.Instance.eventAvailable && (GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId)) {
			info = "Hidangan Spesial " + (GlobalScript.Instance.packageId + 1);
			List<TTReward> listSpesial = GlobalScript.Instance.packageId == 0 ? new List<TTReward> (rewardsPackage1) : new List<TTReward> (rewardsPackage2);
			for (int i = 0; i < listSpesial.Count; i++) {
				rewardObjects [i].rewardObject.SetActive (true);
				// The currency enum value is used directly as the index into currencySprites.
				rewardObjects [i].rewardIcon.sprite = GlobalScript.Instance.currencySprites [(int)listSpesial [i].currency];
				rewardObjects [i].rewardText.text = listSpesial [i].total.ToString ();
			}
			if (GlobalScript.Instance.packageId == 1) {
				rewardJasObject.rewardObject.SetActive (true);
			}
		} else {
			info = GlobalScript.Instance.categories [GlobalScript.Instance.categoryId].category_title + " " + (GlobalScript.Instance.packageId + 1);
			rewardObjects [0].rewardObject.SetActive (true);
			rewardObjects [0].rewardText.text = rewardDefaultValue.ToString ();
		}
		infoText.text = info + " selesai! Silakan ambil hadiah";

		// The button can be pressed only when progress is at least 100 and the gift is unclaimed.
		// A claimed gift shows its claimed sprite, and a package below 100 shows the lock.
		if (GlobalScript.Instance.selectedPackage.progress >= 100) {
			lockIcon.SetActive (false);
			if (GlobalScript.Instance.selectedPackage.goldGiftClaimed == false) {
				lightEffect.SetActive (true);
				giftImage.sprite = giftReady;
				giftImage.GetComponent<Button> ().interactable = true;
			} else {
				lightEffect.SetActive (false);
				giftImage.sprite = giftClaimed;
				giftImage.GetComponent<Button> ().interactable = false;
			}
		} else {
			lockIcon.SetActive (true);
			lightEffect.SetActive (false);
			giftImage.sprite = giftLocked;
			giftImage.GetComponent<Button> ().interactable = false;
		}
		// The animation state is cached here, and the open sequence fetches it again if it is
		// still null.
		spineAnimationState = giftSpine.AnimationState;
	}

	public void OpenGift ()
	{
		giftPanel.SetActive (true);
		StartCoroutine (OpenGiftSequences ());
	}

	IEnumerator OpenGiftSequences ()
	{
		print ("wait buka kado");
		SoundEffectsHelper.Instance.MakeOpenGiftSound ();

		if (spineAnimationState == null) {
			spineAnimationState = giftSpine.AnimationState;
		}
		// Plays the open animation once on track 0, so the wait below finishes when that single
		// play ends.
		spineAnimationState.SetAnimation (0, giftOpenAnimationName, false);
		yield return new WaitUntil (() => spineAnimationState != null);
		print ("buka kado");

		// Waits for the track 0 entry set above to complete before the panel swap and ShowPanel.
		yield return new WaitForSpineAnimationComplete (spineAnimationState.Tracks.Items [0]);
		print ("animasi selesai");
		giftPanel.SetActive (false);
		ShowPanel ();
	}

	public void OnClick_Claim ()
	{
		// The claimed flag is set and saved before any reward is added, so a second click adds
		// nothing.
		if (GlobalScript.Instance.selectedPackage.goldGiftClaimed == false) {
			GlobalScript.Instance.selectedPackage.goldGiftClaimed = true;
			LevelManager.Instance.SavePlayerPrefs ();
			SoundEffectsHelper.Instance.MakePurchaseSound ();
			giftImage.sprite = giftClaimed;
			giftImage.GetComponent<Button> ().interactable = false;
			lightEffect.SetActive (false);
			ClosePanel ();

			//check event/special reward
			if (GlobalScript.Instance.eventAvailable && (GlobalScript.Instance.selectedPackage.package_id).In (GlobalScript.Instance.eventPackageId)) {
				List<TTReward> listSpesial = GlobalScript.Instance.packageId == 0 ? new List<TTReward> (rewardsPackage1) : new List<TTReward> (rewardsPackage2);
				foreach (TTReward reward in listSpesial) {
					switch (reward.currency) {
					case Currency.koin:
						ShowCoinEffectIcon (coinObject, reward.total, 0.6f);
						GlobalScript.Instance.AddCoin (reward.total);
						break;
					case Currency.mic:
						// Mic and tangan totals are written to PlayerPrefs straight away under key
						// names held in GlobalScript. Coins go through AddCoin instead.
						GlobalScript.Instance.totalMic += reward.total;
						PlayerPrefs.SetInt (GlobalScript.Instance.micDataName, GlobalScript.Instance.totalMic);
						break;
					case Currency.tangan:
						GlobalScript.Instance.totalTangan += reward.total;
						PlayerPrefs.SetInt (GlobalScript.Instance.tanganDataName, GlobalScript.Instance.totalTangan);
						break;
					}
				}
				if (GlobalScript.Instance.packageId == 1) { //hadiah tambahan special2
					if (rewardJasId > 0) {
						WardrobeManager.Instance.ShowPanelId (rewardJasId);
					}
				}
			} else {
				ShowCoinEffectIcon (coinObject, rewardDefaultValue, 0.6f);
				GlobalScript.Instance.AddCoin (rewardDefaultValue);
			}

		}
	}

	/// <summary>
	/// Spawns one clone of effect for each unit of value, so a value of 50 makes 50 flying icons.
	/// Each clone starts up to 100 units off the source in x and y. It flies to coinIconHeader over
	/// duration minus 0 to 0.2 seconds, after a random delay of 0 to 0.5 seconds, and is destroyed
	/// when the flight ends.
	/// </summary>
	public void ShowCoinEffectIcon (GameObject effect, int value, float duration)
	{
		for(int i = 0; i<value; i++) {
			GameObject effectObject = Instantiate(effect, effect.transform.parent, false);
			Vector3 randPos = effect.transform.localPosition + new Vector3(Random.Range(-100,100), Random.Range(-100,100), 0);
			effectObject.transform.localPosition = randPos;
			// Setting parent keeps the world position, so the random start point stays the same
			// while the icon moves under the header.
			effectObject.transform.parent = coinIconHeader.transform;
			effectObject.SetActive(true);
			effectObject.transform.DOMove(coinIconHeader.transform.position, duration - Random.Range(0, 0.2f)).SetRelative(false).SetEase(Ease.InBounce).SetDelay(Random.Range(0,0.5f)).OnComplete(()=>
			{
				Destroy(effectObject.gameObject);					
			});
		}
	}

	public void ShowPanel ()
	{
		GlobalScript.Instance.panelActive = true;
		rewardPanel.SetActive (true);
		// DOComplete ends any tween still running, so From() begins from the resting alpha and
		// position that ClosePanel restores.
		rewardPanel.GetComponent<Image> ().DOComplete ();
		rewardPanel.GetComponent<Image> ().DOFade (0, 0.2f).From ();
		rewardPanel.transform.GetChild (0).DOComplete ();
		rewardPanel.transform.GetChild (0).DOLocalMoveY (-1000, 0.2f).From ().SetEase (Ease.OutBack).SetDelay (0);
	}

	public void ClosePanel ()
	{
		// Saves the resting position and alpha before the exit tween so the OnComplete callback
		// can put them back for the next ShowPanel.
		Vector3 pos = rewardPanel.transform.GetChild (0).localPosition;
		float currentAlpha = rewardPanel.GetComponent<Image> ().color.a; 
		rewardPanel.GetComponent<Image> ().DOComplete ();
		rewardPanel.GetComponent<Image> ().DOFade (0, 0.2f);
		rewardPanel.transform.GetChild (0).DOComplete ();
		rewardPanel.transform.GetChild (0).DOLocalMoveY (-1000, 0.2f).SetEase (Ease.InBack).SetDelay (0).OnComplete (delegate {
			rewardPanel.SetActive (false);
			rewardPanel.transform.GetChild (0).localPosition = pos;
			// Sets the RGB to black and keeps only the saved alpha.
			rewardPanel.GetComponent<Image> ().color = new Color (0, 0, 0, currentAlpha);
			GlobalScript.Instance.panelActive = false;
		});
	}

	// Update is called once per frame
	void Update ()
	{
	}
}
