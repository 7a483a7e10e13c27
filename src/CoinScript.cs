/*
 * Shows the player's coin count in a Text. Start and every Update compare the global count (the
 * tutorial count in the Tutorial scene) with the cached coinValue and call UpdateCoin when they
 * differ or when the count is zero. UpdateCoin toggles the text and its parent off and on and
 * forces layout rebuilds so the surrounding layout fits the new text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoinScript : MonoBehaviour {

    public Text coinText;
    bool isAnimating;
    public int coinValue;
    HorizontalLayoutGroup hlg;
    bool isFirstLoad = true;

	// Use this for initialization
	void Start () {
        coinText = GetComponent<Text>();

        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            // Because of the zero check, a count of 0 reruns UpdateCoin every frame, not just on
            // change.
            if (GlobalScript.Instance.coinCurrent != coinValue || GlobalScript.Instance.coinCurrent == 0)
            {
                UpdateCoin(GlobalScript.Instance.coinCurrent);
            }

        }
        else
        {
            if (GlobalScript.Instance.coinCurrentTutor != coinValue || GlobalScript.Instance.coinCurrentTutor == 0)
            {
                UpdateCoin(GlobalScript.Instance.coinCurrentTutor);
            }
        }

        // Cached here, while UpdateCoin looks up its RectTransform again on each call.
        hlg = GetComponentInParent<HorizontalLayoutGroup>();
    }

    private void Update()
    {
        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            if (GlobalScript.Instance.coinCurrent != coinValue || GlobalScript.Instance.coinCurrent == 0)
            {
                UpdateCoin(GlobalScript.Instance.coinCurrent);
            }

        }
        else
        {
            if (GlobalScript.Instance.coinCurrentTutor != coinValue || GlobalScript.Instance.coinCurrentTutor == 0)
            {
                UpdateCoin(GlobalScript.Instance.coinCurrentTutor);
            }
        }
    }

    public void UpdateCoin(int coin)
    {
        coinValue = coin;
        coinText.text = coin.ToString();
        // Deactivating and reactivating the text and then its parent marks them for a fresh layout
        // pass.
        coinText.gameObject.SetActive(false);
        coinText.gameObject.SetActive(true);

        coinText.transform.parent.gameObject.SetActive(false);
        coinText.transform.parent.gameObject.SetActive(true);

        // GetComponentInParent checks this object first, so this rebuilds the coin text's own
        // RectTransform; it is run twice in a row.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
    }

    /// <summary>
    /// Refreshes the text, then, only when a HorizontalLayoutGroup parent exists, waits 0.1 seconds
    /// and toggles the group off and on twice before forcing a canvas update and a layout rebuild.
    /// </summary>
    IEnumerator UpdateCoinRefresh(int coin)
    {
        Canvas.ForceUpdateCanvases();
        coinText.text = coin.ToString();
        coinText.gameObject.SetActive(false);
        coinText.gameObject.SetActive(true);
        HorizontalLayoutGroup hlg = GetComponentInParent<HorizontalLayoutGroup>();
        if (hlg != null)
        {
            yield return new WaitForSeconds(0.1f);
            hlg.enabled = false;
            hlg.enabled = true;
            hlg.enabled = false;
            hlg.enabled = true;
        }

        Canvas.ForceUpdateCanvases();
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponentInParent<RectTransform>());
        yield return null;
    }
}
