/*
 * Loads the Tutorial scene on first play and Home otherwise, in the background while the logo
 * fades in, then activates it as the logo fades out.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
    public Image logo;

    AsyncOperation async;

    void Start()
    {
        if (PlayerPrefs.GetInt("firstPlay") == 0)
        {
            async = SceneManager.LoadSceneAsync("Tutorial");
        }
        else {
            async = SceneManager.LoadSceneAsync("Home");
        }

        async.allowSceneActivation = false;

        logo.DOFade(0f, 1f).From().OnComplete(() => {
            StartCoroutine(GoToSceneAsync());
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator GoToSceneAsync()
    {
        print("load complete " + Time.timeSinceLevelLoad);
        // While activation is held back, progress stops at 0.9, which marks the load as ready.
        yield return new WaitUntil(() => async.progress >= 0.9f);
        logo.DOFade(0f, 1f).SetDelay(1f);
        // Delay and fade together last 2 seconds, so activation comes just before the fade ends.
        yield return new WaitForSeconds(1.95f);

        ActivateScene();

        yield return async;
    }

    public void ActivateScene()
    {
        async.allowSceneActivation = true;
    }
}
