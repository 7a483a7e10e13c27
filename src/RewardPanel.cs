/*
 * Shows at most one seasonal reward popup when the scene starts, and pays its coins once when it
 * is claimed. Start picks the first unclaimed reward whose condition holds, in the order beta,
 * lebaran, qurban, merdeka. ShowPanel fills the texts and slides the panel in. OnClick_Claim pays
 * out, records the claim in PlayerPrefs and calls ClosePanel, which slides the panel out and
 * clears GlobalScript's panelActive flag. Start never opens the time-trial reward; that one goes
 * through the public ShowPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using Spine.Unity;

public class RewardPanel : MonoBehaviour {
	/// <summary>
	/// The enum values index rewardPanel, coinReward and rewardPrefs, so all three arrays must keep
	/// this order.
	/// </summary>
	public enum RewardType {beta, timetrial, lebaran, qurban, merdeka };
	public static RewardPanel Instance;

	public GameObject[] rewardPanel;
	public int[] coinReward;

	public GameObject coinIconHeader;
	public GameObject coinObject;

	public SkeletonAnimation solmeLioSpineAnimation;

	public int selectedRewardType;

	public Text rewardText, rewardCoinText, rewardMerdekaText;
	public Image rewardMerdekaIcon;
	public GameObject rewardMerdeka;

	/// <summary>
	/// One PlayerPrefs claim flag per RewardType, where 0 means unclaimed. The timetrial entry
	/// isn't read, because that key is built per event and package in OnClick_Claim.
	/// </summary>
	public string[] rewardPrefs = new string[] {"beta", "rewardTimeTrial", "rewardLebaran", "rewardQurban2018", "rewardMerdeka2018"};

	void Start() {
		Instance = this;

		//reward lebaran
		System.TimeSpan diff = System.DateTime.Now-GlobalScript.Instance.lebaranDate.dateTime;
		// Rounded down, so the reward window counts the lebaran day and the three days after it
		// (diffDays 0..3), and the day before it is -1.
		int diffDays = (int)System.Math.Floor(diff.TotalDays);
		// Only the calendar date is compared, so any time of day on a listed date counts.
		bool isQurbanTime=false;
		foreach (UDateTime date in GlobalScript.Instance.qurbanDate)
		{
			if(System.DateTime.Now.Date==date.dateTime.Date)
			{
				isQurbanTime=true;
				break;
			}
		}

		bool isMerdekaDay=false;
		foreach (UDateTime date in GlobalScript.Instance.merdekaDate) 
		{
			if(System.DateTime.Now.Date==date.dateTime.Date)
			{
				isMerdekaDay=true;
				break;
			}
		}


		// Because this is an else-if chain, only the first eligible reward is shown. On a qurban
		// day inside the lebaran window, for example, lebaran shows until it is claimed, and
		// qurban shows at a later Start.
		if(GlobalScript.Instance.isBeta&&PlayerPrefs.GetInt("beta")==0)
		{
			ShowPanel((int)RewardType.beta);
		}
		else if (diffDays >= 0 && diffDays < 4&&PlayerPrefs.GetInt("rewardLebaran")==0) 
		{
			ShowPanel((int)RewardType.lebaran);
		} 
		else if(isQurbanTime&&PlayerPrefs.GetInt("rewardQurban2018")==0)
		{
			ShowPanel((int)RewardType.qurban);
		}
		else if(isMerdekaDay&&PlayerPrefs.GetInt("rewardMerdeka2018")==0)
		{
			ShowPanel((int)RewardType.merdeka);
		}

		// Runs whether or not a panel was shown.
		StartCoroutine (SetWardrobe ());
	}

	void Update()
	{
		if (Input.GetKeyUp (KeyCode.Escape)) 
		{
			// Escape acts as the claim button. OnClick_Claim works on selectedRewardType, not on
			// the index i of the active panel that was found.
			for (int i = 0; i < rewardPanel.Length; i++) 
			{
				if (rewardPanel[i].activeInHierarchy)
				{
					OnClick_Claim ();
				}
			}
		}
	}

	public void ShowPanel (int id)
	{
		print ("show panel "+(RewardType)id);
		GlobalScript.Instance.panelActive = true;
		selectedRewardType = id;

		// beta has no case, so no text is set for it here.
		switch (id) {
		case (int)RewardType.timetrial:
			{
				rewardMerdeka.SetActive (false);
				// Event 11 also hands out a bonus item: the bendera for packageId 0, the garuda for any
				// other package.
				if (GlobalScript.Instance.eventId == 11)
				{
					rewardMerdeka.SetActive (true);
					rewardMerdekaIcon.sprite = GlobalScript.Instance.packageId == 0 ? GlobalScript.Instance.currencySprites [(int)Currency.bendera] : GlobalScript.Instance.currencySprites [(int)Currency.garuda];
				}
				break;
			}
		case (int)RewardType.lebaran: 
			{
				rewardText.text="Selamat hari raya Idul Fitri.\nMohon maaf lahir dan batin.";
				rewardCoinText.text="Terima       "+ coinReward[id];
				break;
			}
		case (int)RewardType.qurban:
			{
				rewardText.text="Selamat hari raya Idul Adha.";
				rewardCoinText.text="Terima       "+ coinReward[id];
				break;
			}
		case (int)RewardType.merdeka:
			{
				rewardText.text="Selamat merayakan hari kemerdekaan Republik Indonesia!";
				rewardCoinText.text="Terima       "+ coinReward[id];
				break;
			}
		}

		rewardPanel [id].SetActive (true);
		// Finishing any running tween first puts the overlay at its end values, so From() fades in
		// from alpha 0 to the resting alpha and not to a value left mid-tween.
		rewardPanel [id].GetComponent<Image> ().DOComplete (true);
		rewardPanel [id].GetComponent<Image> ().DOFade (0, 0.2f).From ();

		rewardPanel [id].transform.GetChild(0).DOComplete (true);
		// The child starts at local y -1000 and slides up to its rest position, and OutBack
		// overshoots slightly at the end.
		rewardPanel [id].transform.GetChild(0).DOLocalMoveY (-1000, 0.2f, false).From().SetEase(Ease.OutBack).SetDelay(0);
	}

	public void ClosePanel(int id)
	{
		// Saved before the tweens are completed and put back when the slide-out ends, so the
		// hidden panel is in place for the next ShowPanel.
		Vector3 pos = rewardPanel [id].transform.GetChild (0).localPosition;
		Color c = rewardPanel [id].GetComponent<Image> ().color;
		float currentAlpha = c.a;
		rewardPanel [id].GetComponent<Image> ().DOComplete (true);
		rewardPanel [id].GetComponent<Image> ().DOFade (0, 0.2f);

		rewardPanel [id].transform.GetChild(0).DOComplete (true);
		rewardPanel [id].transform.GetChild(0).DOLocalMoveY (-1000, 0.2f, false).SetEase(Ease.InBack).SetDelay(0).OnComplete(() => {
			rewardPanel[id].SetActive(false);
			rewardPanel [id].transform.GetChild(0).localPosition=pos;

			// Resets the overlay to black with the alpha read at the start of ClosePanel, which
			// undoes the fade to 0.
			rewardPanel[id].GetComponent<Image> ().color = new Color (0f, 0f, 0f, c.a);

			// Cleared only after the 0.2 s slide has finished.
			GlobalScript.Instance.panelActive=false;
		});
	}

	public void OnClick_Claim()
	{
		int id = selectedRewardType;

		if(id==(int)RewardType.timetrial)
		{
			// Time-trial claims are keyed per event and package. For example, eventId 11 with
			// packageId 0 gives "rewardTimeTrial11-0", so each package pays out once.
			if(PlayerPrefs.GetInt ("rewardTimeTrial" + GlobalScript.Instance.eventId + "-" + GlobalScript.Instance.packageId) == 0)
			{
				GlobalScript.Instance.AddCoin (coinReward[id]);
				ShowCoinEffectIcon(coinObject,coinReward[id],0.6f);
				SoundEffectsHelper.Instance.MakePurchaseSound ();

				if (GlobalScript.Instance.eventId == 11) 
				{
					if (GlobalScript.Instance.packageId == 0) 
					{
						// Event 11 also adds 10 of the bonus currency and saves the new total
						// under GlobalScript's data name.
						GlobalScript.Instance.totalBendera += 10;
						PlayerPrefs.SetInt (GlobalScript.Instance.flagDataName, GlobalScript.Instance.totalBendera);
					}
					else
					{
						GlobalScript.Instance.totalGaruda += 10;
						PlayerPrefs.SetInt (GlobalScript.Instance.garudaDataName, GlobalScript.Instance.totalGaruda);
					}
				}

				PlayerPrefs.SetInt ("rewardTimeTrial" + GlobalScript.Instance.eventId + "-" + GlobalScript.Instance.packageId, 1);
			}
		}
		else if (PlayerPrefs.GetInt (rewardPrefs [id] ) == 0) 
		{
			GlobalScript.Instance.AddCoin (coinReward[id]);

			ShowCoinEffectIcon(coinObject,coinReward[id],0.6f);
			SoundEffectsHelper.Instance.MakePurchaseSound ();
			// Setting the flag to 1 makes later claims skip the payout; the panel still closes
			// below.
			PlayerPrefs.SetInt (rewardPrefs [id], 1);
		}


		// These cancellations run on every claim of these types, even when the reward was already
		// taken.
		if(id==(int)RewardType.qurban)
		{
			LocalNotification.CancelNotification (6);
		}
		else if(id==(int)RewardType.merdeka)
		{
			LocalNotification.CancelNotification (17);
		}

		ClosePanel (id);
	}

	public void ShowCoinEffectIcon(GameObject effect,int value,float duration)
	{
		// Spawns one coin object per coin, so a reward of 50 creates 50 copies.
		for(int i=0;i<value;i++)
		{
			GameObject effectObject=Instantiate(effect,transform,false) as GameObject;
			effectObject.transform.position=effect.transform.position;
			effectObject.SetActive(true);

			// Each copy flies to the header coin icon in duration minus 0 to 0.2 s, which is 0.4
			// to 0.6 s for 0.6. The coins therefore arrive staggered, and each is destroyed when
			// it arrives.
			effectObject.transform.DOMove(coinIconHeader.transform.position,duration-Random.Range(0,0.2f),false).SetRelative(false).OnComplete(()=> {
				Destroy(effectObject.gameObject);
			});
		}
	}

	public IEnumerator SetWardrobe()
	{
		// The skin can only be set once the Spine skeleton exists, so this checks every frame
		// until it does.
		yield return new WaitUntil(() => solmeLioSpineAnimation.skeleton != null);
		solmeLioSpineAnimation.skeleton.SetSkin (WardrobeManager.Instance.wardrobes [WardrobeManager.Instance.selectedWardrobeId].skinName);
		solmeLioSpineAnimation.GetComponent<AtlasRegionAttacher> ().SetAttachment (WardrobeManager.Instance.selectedHatAttachment);
		// Resetting the slots to the setup pose makes them show the attachments of the new skin.
		solmeLioSpineAnimation.skeleton.SetSlotsToSetupPose ();
	}
}
