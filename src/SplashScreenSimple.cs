/*
 * Fades the logo in over fadeTime, starts fading it out after delayTime, and loads nextScene when
 * the fade-out completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SplashScreenSimple : MonoBehaviour {

    public Image logo;
    public string nextScene;

    public float fadeTime = 1f;
    public float delayTime = 2f;

    void Start()
    {
        logo.DOFade(0f, fadeTime).From();
        logo.DOFade(0f, fadeTime).SetDelay(delayTime).OnComplete(() => {
            SceneManager.LoadScene(nextScene);
        });
    }
}
