/*
 * Plays the game's sound effects and keeps the music and effect on/off settings. Start assigns the
 * singleton and loads bgmVol and sfxVol from PlayerPrefs, writing the field value when a key is
 * missing. Every effect goes through MakeSound, which does nothing while sfxVol is 0 and otherwise
 * plays the clip on a temporary GameObject. The coroutine sequences chain a clip with a voice clip
 * picked at random from the arrays, timed to overlap the first clip's end.
 */
using UnityEngine;
using System.Collections;
using Utility;

public class SoundEffectsHelper : MonoBehaviour
{
    /// <summary>
    /// Stored as 1 or 0 by the toggle methods; other scripts treat any value above zero as on.
    /// </summary>
    public float bgmVol = 0f;
    public float sfxVol = 0f;

    public AudioClip correctSound;
    public AudioClip wrongSound;
    public AudioClip buttonSound;
    public AudioClip buttonOffSound;
    public AudioClip buttonUISound;
    public AudioClip buttonGameSound;
    public AudioClip winSound;
    public AudioClip backspaceSound;
    public AudioClip revealLetterSound;
    public AudioClip notEnoughCoinSound;
    public AudioClip iapSound;
    public AudioClip openGiftSound;

    [Header("Suara SolmeLio")]
    public AudioClip[] CakHadeh;
    public AudioClip[] CakHah;
    public AudioClip[] CakHmm;
    public AudioClip[] CakMikir;
    public AudioClip[] CakYay;
    public AudioClip[] CakYeah;

    private AudioSource currentSound;
    public static SoundEffectsHelper Instance;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

        // Only the first instance becomes the singleton; a later one is left unregistered.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
        }

        currentSound = new AudioSource();

        // A missing key is written with the field's current value, 0 unless set in the Inspector,
        // so by default a fresh install starts with music and effects off.
        if (PlayerPrefs.HasKey("bgmVol"))
        {
            bgmVol = PlayerPrefs.GetFloat("bgmVol");
        }
        else
        {
            PlayerPrefs.SetFloat("bgmVol", bgmVol);
        }

        if (PlayerPrefs.HasKey("sfxVol"))
        {
            sfxVol = PlayerPrefs.GetFloat("sfxVol");
        }
        else
        {
            PlayerPrefs.SetFloat("sfxVol", sfxVol);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ToggleBgm(bool isOn)
    {
        bgmVol = isOn ? 1 : 0;
        PlayerPrefs.SetFloat("bgmVol", bgmVol);
        // The music starts or pauses at once, not on the next scene change.
        SoundManager.Instance.TogglePlayPause(isOn);
    }

    public void ToggleSfx(bool isOn)
    {
        sfxVol = isOn ? 1 : 0;
        PlayerPrefs.SetFloat("sfxVol", sfxVol);
    }

    public void MakeSound(AudioClip originalClip, float volume)
    {
        if (sfxVol > 0f)
        {
            if (currentSound != null)
            {
                currentSound.Stop();
            }

            // Each call gets its own AudioSource, so quick effects overlap instead of cutting each
            // other off. The source plays at volume 0.95 and fully 2D, since spatialBlend is 0.
            AudioSource curr = PlayClipAt(originalClip, transform.position);
            curr.volume = .95f;
            curr.spatialBlend = 0;
        }
    }

    AudioSource PlayClipAt(AudioClip clip, Vector3 pos)
    {
        GameObject tempGO = new GameObject("TempAudio"); // create the temp object
        tempGO.transform.position = pos; // set its position
        AudioSource aSource = tempGO.AddComponent<AudioSource>(); // add an audio source
        aSource.clip = clip; // define the clip
        aSource.Play();
        Destroy(tempGO, clip.length); // destroy object after clip duration
        return aSource; // return the AudioSource reference
    }

    public void StopSound()
    {
        GetComponent<AudioSource>().Pause();
    }

    public void MakeWinSound() {
        StartCoroutine(CompleteSoundSequence());
    }

    public void MakeCorrectSound()
    {
        StartCoroutine(CorrectSoundSequence());
    }

    public void MakeOpenGiftSound()
    {
        MakeSound(openGiftSound, 1f);
    }

    public void MakeBackSpaceSound()
    {
        MakeSound(backspaceSound, 1f);
    }

    public void MakeRevealLetterSound()
    {
        MakeSound(revealLetterSound, 1f);
    }

    public void MakeNotEnoughCoinSound()
    {
        MakeSound(notEnoughCoinSound, 1f);
    }

    public void MakePurchaseSound()
    {
        MakeSound(iapSound, 1f);
    }

    IEnumerator CorrectSoundSequence()
    {
        MakeSound(correctSound, 1f);
        // The voice clip starts one second before the chime ends; a 2.5-second chime gives a
        // 1.5-second wait.
        yield return new WaitForSeconds(correctSound.length - 1);
        MakeSolmeLioSound(SoundEffectsHelper.SuaraSolmeLio.Yeah);
    }

    IEnumerator CompleteSoundSequence()
    {
        // Random.Range with ints excludes the upper bound, so any index can be chosen, and the
        // array needs at least one clip.
        AudioClip cak = CakYay[Random.Range(0, CakYay.Length)];
        MakeSound(cak, 1f);
        // The win jingle starts half a second before the voice clip ends.
        yield return new WaitForSeconds(cak.length - 0.5f);
        MakeSound(winSound, 1f);
    }

    IEnumerator WrongSoundSequence()
    {
        MakeSound(wrongSound, 0.6f);
        yield return new WaitForSeconds(wrongSound.length - 1);
        // r runs from 0 to 9, so the thinking voice follows for 4 through 9, six times in ten.
        int r = Random.Range(0, 10);
        if(r > 3)
        {
            MakeSolmeLioSound(SoundEffectsHelper.SuaraSolmeLio.Mikir);
        }
    }

    public void MakeWrongSound()
    {
        StartCoroutine(WrongSoundSequence());
    }

    public void MakeButtonSound()
    {
        MakeSound(buttonSound, 1f);
    }

    public void MakeButtonOffSound()
    {
        MakeSound(buttonOffSound, 1f);
    }

    public void MakeUISound()
    {
        MakeSound(buttonUISound, 1f);
    }

    public void MakeButtonGameSound()
    {
        MakeSound(buttonGameSound, 1f);
    }

    public enum SuaraSolmeLio
    {
        Hadeh,
        Hah,
        Hmm,
        Mikir,
        Yay,
        Yeah
    }

    /// <summary>
    /// Each voice type has its own array, and one clip from it is played at random.
    /// </summary>
    public void MakeSolmeLioSound(SuaraSolmeLio scl)
    {
        switch (scl)
        {
            case SuaraSolmeLio.Hadeh:
                MakeSound(CakHadeh[Random.Range(0, CakHadeh.Length)], 1f);
                break;
            case SuaraSolmeLio.Hah:
                MakeSound(CakHah[Random.Range(0, CakHah.Length)], 1f);
                break;
            case SuaraSolmeLio.Hmm:
                MakeSound(CakHmm[Random.Range(0, CakHmm.Length)], 1f);
                break;
            case SuaraSolmeLio.Mikir:
                MakeSound(CakMikir[Random.Range(0, CakMikir.Length)], 1f);
                break;
            case SuaraSolmeLio.Yay:
                MakeSound(CakYay[Random.Range(0, CakYay.Length)], 1f);
                break;
            case SuaraSolmeLio.Yeah:
                MakeSound(CakYeah[Random.Range(0, CakYeah.Length)], 1f);
                break;
        }
    }
}
