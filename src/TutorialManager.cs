/*
 * Drives a step-by-step tutorial whose current step is held in currentSequence. Start shows step
 * 0, resets the tutorial coin count from GlobalScript and builds the list of overlays.
 * NextPointerPos and PrevPointerPos move one step, then move the guide panel to that step's
 * position and show its text. SetOverlay then picks which overlay Images are shown for the new
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager Instance;
    public GameObject guidePointer;
    public GameObject guidePanel;
    public Text guideText;
    public Transform[] guidePositions;
    public string[] guideWords;

    public int currentSequence;

    public GameObject darkOverlay;

    public GameObject TutorialPanel;

    [Header("Overlays")]
    public Image btnLontong;
    public Image btnAds;
    public Image btnShare;
    public Image btnDel;
    public Image panelAnswer;
    public Image panelGrid;
    List<Image> allOverlays;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        guidePanel.transform.localPosition = guidePositions[0].localPosition;
        guideText.text = guideWords[0];
        // Each time the tutorial scene starts, the coin count returns to its initial tutorial
        // value.
        GlobalScript.Instance.coinCurrentTutor = GlobalScript.Instance.coinInitTutor;
        allOverlays = new List<Image>();
        // btnDel and panelGrid are left out of this list, so SetOverlay's reset does not touch
        // them.
        allOverlays.Add(btnLontong);
        allOverlays.Add(btnAds);
        allOverlays.Add(btnShare);
        allOverlays.Add(panelAnswer);
        SetOverlay();

        StartCoroutine(FirstLogAnalytics());
    }

    IEnumerator FirstLogAnalytics()
    {
        // Checks once per frame until the analytics manager exists, so the step-0 log is not lost.
        yield return new WaitUntil(() => AnalyticsManager.Instance != null);
        AnalyticsManager.Instance.LogTutorial(0);
    }

    [ContextMenu("NextTutorial")]
    public void NextPointerPos()
    {
        guidePanel.SetActive(true);
        // guidePositions needs at least as many entries as guideWords. With 6 words, step 5 is the
        // last one, and one more call only hides the pointer.
        if (currentSequence < guideWords.Length - 1)
        {
            currentSequence++;
            guidePanel.transform.position = guidePositions[currentSequence].position;
            guideText.text = guideWords[currentSequence];
        }
        else
        {
            guidePointer.SetActive(false);
        }
        SetOverlay();
    }

    public void SetOverlay()
    {
        foreach (var i in allOverlays)
        {
            // Shows every listed overlay first, so each case only has to hide the ones for that
            // step.
            i.enabled = true;
        }

        switch (currentSequence)
        {
            case 0:
                panelAnswer.enabled = false;
                btnDel.enabled = false;
                break;
            case 1:

                // btnDel keeps whatever state the previous step gave it.
                break;
            case 2:
                btnLontong.enabled = false;
                btnDel.enabled = true;
                break;
            case 3:
                btnLontong.enabled = true;
                btnAds.enabled = false;
                btnDel.enabled = true;
                break;
            case 4:
                btnLontong.enabled = false;
                btnAds.enabled = false;
                btnDel.enabled = false;
                panelAnswer.enabled = false;
                break;
            case 5:
                btnLontong.enabled = false;
                btnAds.enabled = false;
                panelAnswer.enabled = false;
                btnDel.enabled = false;
                // Moves the grid behind its siblings. Nothing moves it back, so it stays there
                // after PrevPointerPos.
                panelGrid.transform.SetAsFirstSibling();
                break;
            default:
                break;
        }
    }

    public void PrevPointerPos()
    {
        if (currentSequence > 0)
        {
            currentSequence--;
            guidePanel.transform.position = guidePositions[currentSequence].position;
            guideText.text = guideWords[currentSequence];
        }
        SetOverlay();
    }

    public void HidePanel()
    {
        guidePanel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
