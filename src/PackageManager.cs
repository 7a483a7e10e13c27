/*
 * Fills one category panel with package buttons. A null list gives three locked placeholder
 * buttons. Otherwise a package is skipped when it is an event package, the event is active and
 * this manager is not the event one. Each shown package is set up as open, timer-locked or
 * gift-locked, and the row is padded with dummies up to three.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class PackageManager : MonoBehaviour
{
	public int id;
	public bool isEvent;
	public Text textTitle;
	public Text textTimer;
	public Transform panelPackage;
	public PackageButton packageButton;
	public GameObject packageButtonDummy;

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	public void GenerateContent (List<Package> packages, int catId)
	{
		if (packages == null) {
			for (int i = 0; i < 3; i++) {
				PackageButton pb = Instantiate (packageButton, panelPackage, false);
				pb.id = i;
				pb.categoryId = id;
				pb.button.interactable = true;
				pb.lockIcon.SetActive (true);
				pb.textProgress.text = string.Empty;
				pb.textTitle.text = "null";
				pb.button.image.sprite = pb.buttonLock;
			}
		} else {
			int pId = 0;
			foreach (Package package in packages) {
				// pId counts only the buttons made, and serves as both the button id and the index
				// into eventPackageStartTime.
				if ((package.package_id).In (GlobalScript.Instance.eventPackageId) == false || isEvent == true || GlobalScript.Instance.eventAvailable == false) {
					PackageButton pb = Instantiate (packageButton, panelPackage, false);
					pb.id = pId;
					pb.categoryId = id;
					pb.textTitle.text = package.package_title;
					pb.package = package;

					// A package is open if it is preloaded, flagged open or has any progress.
					if (package.is_preload == "Y" || package.isOpen == true || package.progress > 0) {
						pb.button.interactable = true;
						pb.lockIcon.SetActive (false);
						pb.textProgress.text = package.progress + "%";

						pb.outerRing.DOFillAmount (package.progress / 100f, 0.2f);

						// The percent label shows only between 0 and 100. The play icon shows at 0
						// and the solved icon at 100.
						pb.textProgress.gameObject.SetActive (package.progress < 100 && package.progress > 0);

						pb.textGift.text = package.giftOpen.ToString ();
						pb.playIcon.SetActive (package.progress == 0);
						pb.solvedIcon.SetActive (package.progress == 100);
						pb.button.image.sprite = pb.buttonOpen;
						pb.isOpen = true;
					} else {
						pb.button.interactable = true;
						pb.textProgress.text = package.progress + "%";
						pb.textProgress.gameObject.SetActive (false);
						pb.outerRing.fillAmount = package.progress / 100f;
						// During the event, locked event packages show the timer lock and take
						// their unlock time from the start-time list, so PackageButton picks the
						// timer panel before that time.
						if ((package.package_id).In (GlobalScript.Instance.eventPackageId) && GlobalScript.Instance.eventAvailable) {
							pb.lockIcon.SetActive (false);
							pb.lockIcon2.SetActive (true);
							pb.unlockTime = (System.DateTime)GlobalScript.Instance.eventPackageStartTime [pId];
						} else {
							pb.lockIcon2.SetActive (false);
							pb.lockIcon.SetActive (true);
							pb.textGift.text = package.giftOpen.ToString ();
							// The gift lock is coloured once the player's giftCurrent reaches the
							// package's giftOpen cost, and grey otherwise.
							if (GlobalScript.Instance.giftCurrent >= package.giftOpen) {
								pb.lockIcon.GetComponent<Image> ().sprite = pb.giftColor;
							} else {
								pb.lockIcon.GetComponent<Image> ().sprite = pb.giftGrey;
							}
						}
						pb.textProgress.text = string.Empty;
						pb.button.image.sprite = pb.buttonLock;
						pb.isOpen = false;
					}
					pId++;
				}
			}
			if (pId < 3) { 
				// Dummies are skipped only for the event manager while the event is active.
				if (!isEvent || !GlobalScript.Instance.eventAvailable) {
					for (int i = pId; i < 3; i++) {
						Instantiate (
							packageButtonDummy, 
							panelPackage, false);
					}
				}
			}
		}
	}
}
