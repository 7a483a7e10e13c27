/*
 * Debug panel for editing the coin and gift values kept in PlayerPrefs. Start hides the panel and
 * fills each field from its key; Unity's GetInt gives 0 for any key that was never saved. SetPref
 * wipes PlayerPrefs, writes the edited values back and then calls GlobalScript.Initiate. ShowPanel
 * and ClosePanel slide the panel in and out with DOTween and set GlobalScript.panelActive.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingDebugManager : MonoBehaviour{
    public GameObject settingPanel;
    public InputField coinInit;
    public InputField coinReveal;
    public InputField coinSolve;
    public InputField coinCorrect;
    public InputField coinComplete;
    public InputField giftComplete;
    /// <summary>
    /// Read and saved under the key giftPackage, not under a key matching the field name.
    /// </summary>
    public InputField giftOpenEdition;

    void Start(){
        settingPanel.SetActive(false);
        coinInit.text = PlayerPrefs.GetInt("coinInit").ToString();
        coinReveal.text = PlayerPrefs.GetInt("coinReveal").ToString();
        coinSolve.text = PlayerPrefs.GetInt("coinSolve").ToString();
        coinCorrect.text = PlayerPrefs.GetInt("coinCorrect").ToString();
        coinComplete.text = PlayerPrefs.GetInt("coinComplete").ToString();
        giftComplete.text = PlayerPrefs.GetInt("giftComplete").ToString();
        giftOpenEdition.text = PlayerPrefs.GetInt("giftPackage").ToString();
    }

    void Update(){
        // Unlike the restock popups, Escape here does not check GlobalScript.panelActive.
        if (Input.GetKeyUp(KeyCode.Escape) && settingPanel.activeInHierarchy){ //close panel when button back/escape pressed
            ClosePanel();
        }
    }

    public void ShowPanel(){
        GlobalScript.Instance.panelActive = true;
        settingPanel.SetActive(true);
        settingPanel.GetComponent<Image>().DOComplete(true);
        settingPanel.GetComponent<Image>().DOFade(0.0f, 0.2f).From();
        settingPanel.transform.GetChild(0).DOComplete(true);
        settingPanel.transform.GetChild(0).DOLocalMoveY(-1000.0f, 0.2f, true).From().SetEase(Ease.OutBack).SetDelay(0.0f);
    }

    /// <summary>
    /// Saves the resting position and alpha before the slide-out and restores them after hiding, so
    /// ShowPanel's From() starts from them again; panelActive is set to false unconditionally.
    /// </summary>
    public void ClosePanel(){
        Vector3 pos = settingPanel.transform.GetChild(0).localPosition;
        float currentAlpha = settingPanel.GetComponent<Image>().color.a;
        settingPanel.GetComponent<Image>().DOComplete(true);
        settingPanel.GetComponent<Image>().DOFade(0.0f, 0.2f);
        settingPanel.transform.GetChild(0).DOComplete(true);
        settingPanel.transform.GetChild(0).DOLocalMoveY(-1000.0f, 0.2f, true).SetEase(Ease.InBack).SetDelay(0.0f)
            .OnComplete(()=>{
                settingPanel.SetActive(false);
                settingPanel.transform.GetChild(0).localPosition = pos;
                settingPanel.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,currentAlpha);
                GlobalScript.Instance.panelActive = false;
            });
    }

    public void SetPref(){
        // int.Parse throws on empty or non-numeric text, so every field is parsed first and such a
        // field stops the save before anything is deleted.
        foreach (InputField field in new InputField[] {coinInit, coinReveal, coinSolve, coinCorrect, coinComplete, giftComplete, giftOpenEdition}){
            int.Parse(field.text);
        }
        // DeleteAll erases every saved key, not only these seven, so help stocks and recharge
        // dates are cleared too; only the values below are written back.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("coinInit", int.Parse(coinInit.text));
        // The starting coin value also becomes the current coin balance, stored under
        // GlobalScript's coin key.
        PlayerPrefs.SetInt(GlobalScript.Instance.coinName, int.Parse(coinInit.text));
        PlayerPrefs.SetInt("coinReveal", int.Parse(coinReveal.text));
        PlayerPrefs.SetInt("coinSolve", int.Parse(coinSolve.text));
        PlayerPrefs.SetInt("coinCorrect", int.Parse(coinCorrect.text));
        PlayerPrefs.SetInt("coinComplete", int.Parse(coinComplete.text));
        PlayerPrefs.SetInt("giftComplete", int.Parse(giftComplete.text));
        PlayerPrefs.SetInt("giftPackage", int.Parse(giftOpenEdition.text));
        ClosePanel();
        // Called last, after every value has been written.
        GlobalScript.Instance.Initiate();
    }
}
