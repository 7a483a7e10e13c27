/*
 * Plays background music on the object's required AudioSource, using the intro track for menu
 * scenes and a game track otherwise. Other scripts reach it through Instance, which the first
 * object to start claims. ChangeSound swaps the clip, then plays or pauses according to
 * SoundEffectsHelper's bgmVol. OnLevelWasLoaded calls ChangeSound by build index after each scene
 * load.
 */
using UnityEngine;

namespace Utility
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance = null;

        [SerializeField]
        private AudioClip SoundIntro;
        [SerializeField]
        private AudioClip[] SoundGame;

        private SoundStats currentSound;
        private GameObject SoundGO;


        void Start()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void ChangeSound(SoundStats ss)
        {
            currentSound = ss;
            switch (currentSound)
            {
                case SoundStats.SoundMenu:
                    gameObject.GetComponent<AudioSource>().clip = SoundIntro;
                    break;
                case SoundStats.SoundGame:
                    gameObject.GetComponent<AudioSource>().clip = SoundGame[Random.Range(0, SoundGame.Length)];
                    break;
            }

            if (SoundEffectsHelper.Instance.bgmVol > 0f)
            {
                PlayBGM();
            }
            else {
                PauseBGM();
            }
        }

        public void ChangeSoundGame(int level)
        {
            currentSound = SoundStats.SoundGame;
            // A level past the end is clamped to the last track: with three tracks, level 5 plays
            // track 2.
            level = level >= SoundGame.Length ? SoundGame.Length - 1 : level;
            gameObject.GetComponent<AudioSource>().clip = SoundGame[level];
            gameObject.GetComponent<AudioSource>().Play();
        }

        public void TogglePlayPause(bool isOn)
        {
            if (isOn)
            {
                PlayBGM();
            }
            else
            {
                PauseBGM();
            }
        }

        public void PlayBGM()
        {
            // UnPause resumes a paused track; Play starts from the beginning only when nothing was
            // paused.
            gameObject.GetComponent<AudioSource>().UnPause();
            if (!gameObject.GetComponent<AudioSource>().isPlaying)
            {
                gameObject.GetComponent<AudioSource>().Play();
            }
        }

        public void PauseBGM()
        {
            gameObject.GetComponent<AudioSource>().Pause();
        }

        void OnLevelWasLoaded(int level)
        {
            // Scenes 0 to 2 leave the music alone. Scenes 3 to 5 switch to the intro track only if
            // it is not already current, so it keeps running across menu scenes. Scene 6 and above
            // always picks a new random game track.
            if (level > 2)
            {
                if (level >= 6)
                {
                    ChangeSound(SoundStats.SoundGame);
                }
                else
                {
                    if (currentSound != SoundStats.SoundMenu)
                    {
                        ChangeSound(SoundStats.SoundMenu);
                    }
                }
            }
        }
    }
}
