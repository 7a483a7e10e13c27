/*
 * Drives a Spine character, either a UI SkeletonGraphic or a world SkeletonAnimation, through
 * reaction and idle animation sequences. Start caches the animation state and subscribes
 * HandleEvent. Each sequence coroutine first waits for that state, so callers may start one before
 * Start runs. Most public Start methods stop every coroutine on this object before starting
 * theirs, so normally one sequence drives the tracks at a time. Right, wrong and help reactions
 * fall back into the idle loop. The gift and protest sequences finish by switching panels on the
 * scene's manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine.SceneManagement;

public class SolmeLioSpine : MonoBehaviour {

	SkeletonAnimation skeletonAnimation;
	SkeletonGraphic skeletonGraphic;
	public Spine.AnimationState spineAnimationState;
	public Skeleton skeleton;

	[Header("Transitions")]
	public float idleDuration = 1.5f;

	[SpineAnimation]
	public string alasanBenarAnimationName;
	[SpineAnimation]
	public string alasanBenarToastAnimationName;
	[SpineAnimation]
	public string alasanNyerahAnimationName;
	[SpineAnimation]
	public string completeAnimationName;
	[SpineAnimation]
	public string confettiAnimationName;
	[SpineAnimation]
	public string confettiLoopAnimationName;
	[SpineAnimation]
	public string idleAnimationName;
	[SpineAnimation]
	public string nyerahAnimationName;
	[SpineAnimation]
	public string rightAnimationName;
	[SpineAnimation]
	public string salahAnimationName;
	[SpineAnimation]
	public string standAnimationName;
	[SpineAnimation]
	public string standCompleteAnimationName;
	[SpineAnimation]
	public string giftOpenAnimationName;
	[SpineAnimation]
	public string protesAnimationName;
	[SpineAnimation]
	public string helpAnimationName;
	
	[SpineEvent]
	public string confettiEventName;

	/// <summary>
	/// Most sequences use this track, while the gift and protest animations use track 0 and
	/// confetti uses confettiTrack.
	/// </summary>
	public int defaultTrack = 1;
	public int confettiTrack;

	public ParticleSystem[] confettiParticles;

	/// <summary>
	/// Set once a gift sequence begins and never cleared here, so each instance opens its gift only
	/// once.
	/// </summary>
	public bool giftOpened;

	void Start () {
		skeletonGraphic = GetComponent<SkeletonGraphic>();
		skeletonAnimation = GetComponent<SkeletonAnimation>();

		if (skeletonGraphic != null) {
			spineAnimationState = skeletonGraphic.AnimationState;
			spineAnimationState.Event += HandleEvent;
		} else if (skeletonAnimation != null) {
			spineAnimationState = skeletonAnimation.AnimationState;
			spineAnimationState.Event += HandleEvent;
			// The skeleton field is assigned only in this branch, which is why the wardrobe
			// routine is started only here.
			skeleton = skeletonAnimation.Skeleton;
	
			if(PlayerPrefs.GetInt("firstPlay") != 0) {
				StartCoroutine(SetWardrobe());
			}
		}
	}

	public IEnumerator SetWardrobe() {
		print("waiting for skeleton " + gameObject.name);
		// Waits for the skeleton to exist before applying the selected wardrobe skin. It then sets
		// the hat through an AtlasRegionAttacher that must sit on the same object.
		yield return new WaitUntil(() => skeletonAnimation.skeleton != null);
		print("setskin " + gameObject.name);
		print(WardrobeManager.Instance.cakSkins[WardrobeManager.Instance.selectedWardrobeId]);
        
		skeleton.SetSkin(WardrobeManager.Instance.wardrobes[WardrobeManager.Instance.selectedWardrobeId].skinName);

		gameObject.GetComponent<AtlasRegionAttacher>().SetAttachment(WardrobeManager.Instance.selectedHatAttachment);
	}
	
	IEnumerator DoDemoRoutine () {
		while (true) {
			spineAnimationState.SetAnimation(defaultTrack, idleAnimationName, true);
			yield return new WaitForSeconds(idleDuration);
			spineAnimationState.SetAnimation(defaultTrack, standAnimationName, true);
			yield return new WaitForSeconds(idleDuration);
			spineAnimationState.SetAnimation(defaultTrack, idleAnimationName, false);
			spineAnimationState.AddAnimation(defaultTrack, standAnimationName, true, 0f);
			yield return new WaitForSeconds(idleDuration);
			spineAnimationState.SetAnimation(0, idleAnimationName, false);
			spineAnimationState.AddAnimation(0, salahAnimationName, false, 0f);
			spineAnimationState.AddAnimation(0, standAnimationName, true, 0f);
			yield return new WaitForSeconds(idleDuration);
		}
	}

	IEnumerator IdleSequences () {
		yield return new WaitUntil(() => spineAnimationState != null);
		spineAnimationState.SetAnimation(defaultTrack, standAnimationName, true);
		while(true) {
			// The idle loop plays stand for a random 3 to 8 seconds and then waits for the looping
			// entry to complete a cycle. It plays idle once and then returns to stand.
			float idleTime = UnityEngine.Random.Range(3f, 8f);
			yield return new WaitForSeconds(idleTime);
			yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
			spineAnimationState.SetAnimation(defaultTrack, idleAnimationName, false);
			
			// The Hmm sound is skipped while a panel is open, though the animation still plays.
			if(!GlobalScript.Instance.panelActive)
				SoundEffectsHelper.Instance.MakeSolmeLioSound(SoundEffectsHelper.SuaraSolmeLio.Hmm);
			yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
			spineAnimationState.SetAnimation(defaultTrack, standAnimationName, true);
		}
	}

	IEnumerator SolvePopUpSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);
		// Alternates the give-up reason animation with stand pauses of 3 to 8 seconds, repeating
		// until another sequence stops it.
		spineAnimationState.SetAnimation(defaultTrack, alasanNyerahAnimationName, false);

		while(true) {
			yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
			spineAnimationState.SetAnimation(defaultTrack, standAnimationName, true);
			float idleTime = UnityEngine.Random.Range(3f, 8f);
			yield return new WaitForSeconds(idleTime);
			yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
			spineAnimationState.SetAnimation(defaultTrack, alasanNyerahAnimationName, false);
		}
	}

	IEnumerator ReasonPopUpSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);
		// The track is cleared first so the looping toast animation starts on its own rather than
		// queued or mixed after the previous entry.
		spineAnimationState.ClearTrack(defaultTrack);
		spineAnimationState.SetAnimation(defaultTrack, alasanBenarToastAnimationName, true);
	}

	IEnumerator WrongAnswerSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);
		spineAnimationState.SetAnimation(defaultTrack, salahAnimationName, false);
		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
		StartIdleSequences();
	}

	IEnumerator RightAnswerSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);
		spineAnimationState.SetAnimation(defaultTrack, rightAnimationName, false);
		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
		StartIdleSequences();
	}

	IEnumerator HelpSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);

		// The integer Range excludes 10, so r runs from 0 to 9. The values 7, 8 and 9 give the
		// give-up animation with its sound 3 times in 10; otherwise the help animation plays.
		int r = Random.Range(0, 10);
		if(r >= 7) {
			spineAnimationState.SetAnimation(defaultTrack, nyerahAnimationName, false);
			SoundEffectsHelper.Instance.MakeSolmeLioSound(SoundEffectsHelper.SuaraSolmeLio.Hadeh);
		}
		else
			spineAnimationState.SetAnimation(defaultTrack, helpAnimationName, false);
		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
		StartIdleSequences();
	}

	IEnumerator CompleteSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);

		spineAnimationState.SetAnimation(defaultTrack, completeAnimationName, false);
		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[defaultTrack]);
		// Completion ends on a looping stand pose and does not return to the idle loop.
		spineAnimationState.SetAnimation(defaultTrack, standCompleteAnimationName, true);
	}

	IEnumerator ConfettiSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);

		spineAnimationState.SetAnimation(confettiTrack, confettiAnimationName, false);
	}

	IEnumerator OpenGiftSequences() {
		// The flag is set before the wait so a second StartGiftOpenSequences call during the wait
		// is refused.
		giftOpened = true;

		print("wait buka kado");

		yield return new WaitUntil(() => spineAnimationState != null);

		print("buka kado");

		SoundEffectsHelper.Instance.MakeOpenGiftSound();

		spineAnimationState.SetAnimation(0, giftOpenAnimationName, false);

		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[0]);

		// The gift panel is closed on CrosswordManager if present, else on TimeTrialManager.
		if(CrosswordManager.Instance != null) {
			CrosswordManager.Instance.CloseGiftPanel();
		} else if (TimeTrialManager.Instance != null) {
			TimeTrialManager.Instance.CloseGiftPanel();
		}
	}

	IEnumerator ProtesSequences() {
		yield return new WaitUntil(() => spineAnimationState != null);

		spineAnimationState.SetAnimation(0, protesAnimationName, false);

		yield return new WaitForSpineAnimationComplete(spineAnimationState.Tracks.Items[0]);

		// This needs a CrosswordManager in the scene, because it swaps the solve answer panel for
		// the reason panel.
		CrosswordManager.Instance.ClosePanel(CrosswordManager.Instance.solveAnswerPanel);
		CrosswordManager.Instance.OpenPanel(CrosswordManager.Instance.reasonPanel);
	}

	void HandleEvent (TrackEntry entry, Spine.Event e) {
		print("cek spine event");
		// Only the configured confetti event acts. It takes the confetti character from whichever
		// manager exists, starts its confetti sequence, and plays this object's particle systems.
		if (e.Data.name == confettiEventName) {
			print("confetti event detected");
			SolmeLioSpine confetti = new SolmeLioSpine();
			if(CrosswordManager.Instance != null) {
				confetti = CrosswordManager.Instance.confettiSpineAnimation;
			} else if (TimeTrialManager.Instance != null) {
				confetti = TimeTrialManager.Instance.confettiSpineAnimation;
			}

			confetti.gameObject.SetActive(true);
			confetti.StartConfettiSequences();
			foreach(ParticleSystem p in confettiParticles) {
				print("play particles");
				p.Play();
			}
		}
	}

	public void ClearTracks() {
		spineAnimationState.ClearTracks();
		// Track 0 is emptied as well, and the default track is left on a single non-looping stand.
		spineAnimationState.SetEmptyAnimations(0);
		spineAnimationState.SetAnimation(defaultTrack, standAnimationName, false);
	}

	public void StartIdleSequences() {
		StopAllCoroutines();
		StartCoroutine(IdleSequences());
	}

	public void InitiateIdleSequences() {
		// Unlike StartIdleSequences, this keeps any running coroutines, so the idle loop can run
		// alongside them.
		StartCoroutine(IdleSequences());
	}

	public void StartSolvePopUpSequences() {
		StopAllCoroutines();
		StartCoroutine (SolvePopUpSequences());
	}

	public void StartReasonPopUpSequences() {
		StopAllCoroutines();
		StartCoroutine (ReasonPopUpSequences());
	}

	public void StartRightAnswerSequences() {
		StopAllCoroutines();
		StartCoroutine(RightAnswerSequences());
	}

	public void StartWrongAnswerSequences() {
		StopAllCoroutines();
		StartCoroutine(WrongAnswerSequences());
	}

	public void StartHelpSequences() {
		StopAllCoroutines();
		StartCoroutine(HelpSequences());
	}

	public void StartCompleteSequences() {
		StopAllCoroutines();
		StartCoroutine(CompleteSequences());
	}

	public void StartConfettiSequences() {
		StopAllCoroutines();
		StartCoroutine(ConfettiSequences());
	}

	public void StartGiftOpenSequences() {
        if (!giftOpened) {
            StopAllCoroutines();
            StartCoroutine(OpenGiftSequences());
        }
	}

	public void StartProtesSequences() {
		StopAllCoroutines();
		StartCoroutine(ProtesSequences());
	}
	public void OnClick_NextLevel() {
		SoundEffectsHelper.Instance.MakeButtonSound();
		GlobalScript.Instance.panelActive = false;
		if(SceneManager.GetActiveScene().name == "Tutorial") {
			SceneManager.LoadScene("Home");
		} else {
			// Ids below 4 advance within Gameplay and id 4 returns to SelectLevel. This version
			// does not read the package's crossword count or set firstPlay and showRate.
			if(GlobalScript.Instance.crosswordId < 4) {
				GlobalScript.Instance.crosswordId = GlobalScript.Instance.crosswordId + 1;
				SceneManager.LoadScene("Gameplay");
			}
			else SceneManager.LoadScene("SelectLevel");
		}
		// Runs before the new scene replaces this one, as the load completes after this frame.
		CrosswordManager.Instance.SavePlayerPrefs();
	}
}
