/*
 * Holds the button handlers for scene navigation, level selection, advancing to the next
 * crossword, and opening mail or web links. Most handlers play the button sound first, and the
 * navigation ones clear GlobalScript.panelActive so the bonus coin timer resumes in the next
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class ButtonScript : MonoBehaviour {

	void Start() {
		// Only the back button in the Tutorial scene is adjusted. If firstPlay is still 0, the
		// button is hidden and the parent layout is padded 25 on the left; otherwise it is shown
		// with no padding.
		if(this.transform.name == "ButtonBack") {
			if(SceneManager.GetActiveScene().name == "Tutorial") {
				if(PlayerPrefs.GetInt("firstPlay") == 0) {
					this.transform.parent.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().padding.left = 25;
					this.gameObject.SetActive(false);
				} else {
					this.transform.parent.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().padding.left = 0;
					this.gameObject.SetActive(true);
				}
			}
		}
	}

	public void GoToPlay() {
		SoundEffectsHelper.Instance.MakeButtonSound();
		SceneManager.LoadScene("Gameplay");
	}

	public void GoToScene(string sceneName) {
		SoundEffectsHelper.Instance.MakeButtonSound();
		GlobalScript.Instance.panelActive = false;
		SceneManager.LoadScene(sceneName);
	}

	public void Selectlevel(int id) {
		SoundEffectsHelper.Instance.MakeButtonSound();
		// Without a GlobalScript instance the click only plays the sound and stays on this scene.
		if (GlobalScript.Instance != null) {
			GlobalScript.Instance.crosswordId = id;
			GoToPlay();
		}
	}

	public void OnClick_NextLevel() {
		SoundEffectsHelper.Instance.MakeButtonSound();
		GlobalScript.Instance.panelActive = false;
		
		int target = GlobalScript.Instance.crosswordId;
		// Outside the Tutorial, the package index is parsed from the selected package's title, so
		// a non-numeric title throws here. The crossword count lookup below also runs in the
		// Tutorial.
		int packageId = SceneManager.GetActiveScene().name != "Tutorial" ? int.Parse(GlobalScript.Instance.selectedPackage.package_title) : GlobalScript.Instance.packageId;
		int categoryId = GlobalScript.Instance.categoryId;
		int crosswordLength = GlobalScript.Instance.categories[categoryId].package[packageId].crossword.Count;

		if(SceneManager.GetActiveScene().name == "Tutorial") {
			AnalyticsManager.Instance.LogTutorial(9);
			PlayerPrefs.SetInt("firstPlay", 1);
			SceneManager.LoadScene("Home");
		} else {
			// With 5 crosswords, id 3 advances to 4 and reloads Gameplay. Id 4 sets showRate and
			// returns to SelectLevel.
			if(target < crosswordLength - 1) {
				GlobalScript.Instance.crosswordId = GlobalScript.Instance.crosswordId + 1;
				SceneManager.LoadScene("Gameplay");
			}
			else {
				GlobalScript.Instance.showRate = true;
				SceneManager.LoadScene("SelectLevel");
			}
		}
		// LoadScene finishes only after this frame, so this call still reaches the current scene's
		// manager.
		CrosswordManager.Instance.SavePlayerPrefs();
	}

	public void SendEmail(string email) 
  	{
	   string subject = MyEscapeURL("WIB: TTS SolmeLio");
	   string cc = "feedback@studio.example";
	   string body = MyEscapeURL("Please Enter your message here" 
	                  +"\n\n\n" 
	                  +"\n\n_________________"
	                  +"\n\nModel: "+SystemInfo.deviceModel
	                  +"\n\nOS: "+SystemInfo.operatingSystem
	                  +"\n\nApp Version: "+Application.version);
	   // Builds a mailto URI whose body is prefilled with the device model, OS and app version.
	   Application.OpenURL("mailto:"+email+"?subject="+subject+"&body="+body+"&cc="+cc);
  	}

  	private string MyEscapeURL (string url)
  	{
   		// EscapeURL encodes spaces as '+', which mail clients show literally, so they are
   		// rewritten as %20.
   		return WWW.EscapeURL(url).Replace("+","%20");
  	}

 
	public void Share (string text) 
	{
   
	}

  	public void GoToLink (string url) 
	{
		Application.OpenURL(url);
	}


}
