using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One letter button of the answer pool. A tap puts its letter into the selected cell through
/// the manager of the current scene and hides the button behind its filler; UnselectButton
/// brings it back when the letter leaves the cell.
/// </summary>
public class AnswerBtnScript : MonoBehaviour
{
    public int id;
    public GameObject button;
    public GameObject filler;
    public bool isSelected;

    [System.NonSerialized]
    public GameObject filledCell;

    public void OnClick()
    {
        char letter = button.GetComponentInChildren<Text>().text[0];

        SoundEffectsHelper.Instance.MakeButtonGameSound();

        // Gameplay and Tutorial have a CrosswordManager; the time trial has a TimeTrialManager. An
        // Instance left from an unloaded scene compares equal to null.
        if (CrosswordManager.Instance != null)
        {
            CrosswordManager.Instance.FillAnswer(letter, id, this);
        }
        else if (TimeTrialManager.Instance != null)
        {
            TimeTrialManager.Instance.FillAnswer(letter, id, this);
        }

        isSelected = true;
        button.transform.DOComplete(true);
        filler.transform.DOComplete(true);
        button.transform.localScale = Vector3.zero;
        filler.transform.localScale = Vector3.one;
    }

    public void UnselectButton()
    {
        isSelected = false;
        filledCell = null;

        button.transform.DOComplete(true);
        filler.transform.DOComplete(true);
        button.transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
        filler.transform.DOScale(0, 0.1f).SetEase(Ease.InBack);
    }
}
