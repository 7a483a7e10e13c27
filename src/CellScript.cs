/*
 * Handles clicks on one crossword board cell, which keeps the ids of the questions that pass
 * through it in questionList. While no panel is open, a click in gameplay clears a filled cell
 * that is not open, and otherwise selects one of the cell's questions. Without a CrosswordManager,
 * the Time Trial scene only supports clearing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CellScript : MonoBehaviour {

    public int id;
    public Text text;
    /// <summary>
    /// Created empty in Awake; the Gameplay branch reads index 0, so it needs at least one id by
    /// then.
    /// </summary>
    public List<int> questionList;
    public bool isOpen;

    public int answerBtnId;
    public bool isFilled;

    public Vector2 pos;
    public Vector2 localPos;
    public Vector2 generatedPos;

    /// <summary>
    /// Kept out of JSON so the button reference is not serialized with the cell.
    /// </summary>
    [JsonIgnore]
    public AnswerBtnScript answerBtn;

	// Use this for initialization
	void Awake ()
    {
        text = GetComponentInChildren<Text>();
        questionList = new List<int>();
	}

    public void Clicked()
    {
        if (!GlobalScript.Instance.panelActive)
        {
            SoundEffectsHelper.Instance.MakeButtonGameSound();

            // check if in gameplay 
            if (CrosswordManager.Instance != null)
            { 
                // Open cells are never cleared by a click; only filled ones that are not open are.
                if (isFilled && !isOpen)
                {
                    CrosswordManager.Instance.UnfillAnswer(this.gameObject);
                }
                else if (SceneManager.GetActiveScene().name == "Gameplay")
                {
                    int currentSelectedId = CrosswordManager.Instance.selectedQuestionId;
                    // Clicking again on a cell shared by two questions switches to the second; on
                    // a cell with one question, a repeat click does nothing.
                    if (currentSelectedId != questionList[0])
                    {
                        CrosswordManager.Instance.SelectQuestion(questionList[0]);
                    }
                    else
                    {
                        if (questionList.Count > 1)
                            CrosswordManager.Instance.SelectQuestion(questionList[1]);
                    }
                }
            }
            else if(SceneManager.GetActiveScene().name == "Time Trial")
            {
                if (isFilled && !isOpen)
                {
                    TimeTrialManager.Instance.UnfillAnswer(this.gameObject);
                }
            }
        }
    }

}
