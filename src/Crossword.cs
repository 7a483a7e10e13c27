using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One crossword as read from Resources and saved in PlayerPrefs. selectedQuestion is -1 until a
/// question is picked; preloadQuestions is rebuilt by CrosswordManager at each load and is not
/// saved.
/// </summary>
[Serializable]
public class Crossword
{
    public int crossword_id;
    public string crossword_title;
    public int x_length;
    public int y_length;
    public string published;
    public List<Question> question;

    public int selectedQuestion = -1;

    public int totalLontongReveal;
    public int totalLontongAnswer;
    public int totalAdsReveal;

    [JsonIgnore]
    public List<Question> preloadQuestions;

    /// <summary>
    /// Questions the player has to answer. Preload questions come already open, so they count
    /// only when withPreload is true.
    /// </summary>
    public int totalQuestion(bool withPreload)
    {
        int total = 0;

        foreach (Question q in question)
        {
            if (withPreload || q.is_preload != "Y")
            {
                total++;
            }
        }

        return total;
    }

    /// <summary>
    /// Solved questions, counted the same way as totalQuestion, so the two are equal once the
    /// crossword is complete.
    /// </summary>
    public int solvedQuestion(bool withPreload)
    {
        int solved = 0;

        foreach (Question q in question)
        {
            if (q.isSolved && (withPreload || q.is_preload != "Y"))
            {
                solved++;
            }
        }

        return solved;
    }
}
