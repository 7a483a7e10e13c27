using System.Linq;
using UnityEngine;

/// <summary>Player moves that several tests make: answering the selected question letter by letter.</summary>
public static class Play
{
    public static Question Selected
    {
        get { return CrosswordManager.Instance.crossword.question[CrosswordManager.Instance.selectedQuestionId]; }
    }

    /// <summary>Taps the pool letters for every cell of the selected question that is not open.</summary>
    public static void TypeAnswer(GameRun game, string answer = null)
    {
        Question q = Selected;
        answer = answer ?? q.answer_true;
        game.Wait(1);
        for (int i = 0; i < q.cells.Count; i++)
        {
            if (!q.cells[i].GetComponent<CellScript>().isOpen)
            {
                game.Do("@\"" + answer[i] + "\" AnswerBtnScript.OnClick");
            }
        }
        game.Wait(1.5f);
    }

    /// <summary>Answers the selected question and closes its reason panel.</summary>
    public static void Answer(GameRun game)
    {
        TypeAnswer(game);
        game.Do("CrosswordManager.CloseReasonPanel");
        game.Wait(1);
    }

    /// <summary>A first launch, waiting for the Tutorial.</summary>
    public static GameRun Tutorial()
    {
        GameRun game = new GameRun();
        game.WaitForScene("Tutorial");
        return game;
    }

    /// <summary>Starts past the tutorial and waits for Home.</summary>
    public static GameRun Home(object prefs = null)
    {
        GameRun game = new GameRun(prefs ?? new { firstPlay = 1 });
        game.WaitForScene("Home");
        return game;
    }

    /// <summary>Starts at Home and opens the first crossword, Sarapan.</summary>
    public static GameRun Sarapan(object prefs = null)
    {
        GameRun game = Home(prefs);
        OpenLevel(game, "Sarapan");
        return game;
    }

    /// <summary>From Home, opens the first package and its crossword with the given title.</summary>
    public static void OpenLevel(GameRun game, string title)
    {
        game.Do("PackageButton.OnClick");
        game.WaitForScene("SelectLevel");
        game.Do("@\"" + title + "\" LevelButton.OnClick");
        game.WaitForScene("Gameplay");
        game.Wait(1);
    }

    public static int UnsolvedCount
    {
        get { return CrosswordManager.Instance.crossword.question.Count(q => !q.isSolved && q.is_preload != "Y"); }
    }
}
