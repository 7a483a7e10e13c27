/*
 * Checks Crossword's question counts with and without preload questions, and which of its parts
 * survive a Json.NET round trip.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

public class CrosswordTests
{
    static Question Q(string preload, bool solved)
    {
        return new Question { is_preload = preload, isSolved = solved, answer_true = "AB" };
    }

    [Fact]
    public void CountsLeavePreloadQuestionsOutUnlessAsked()
    {
        Crossword cw = new Crossword
        {
            question = new List<Question> { Q("Y", true), Q("N", true), Q("N", false), Q("N", false) }
        };

        // One of the four questions has is_preload "Y" and is solved. Leaving preload questions
        // out gives 3 questions with 1 solved; counting them gives 4 with 2.
        Assert.Equal(3, cw.totalQuestion(false));
        Assert.Equal(4, cw.totalQuestion(true));
        Assert.Equal(1, cw.solvedQuestion(false));
        Assert.Equal(2, cw.solvedQuestion(true));
    }

    [Fact]
    public void SavedCrosswordKeepsProgressButNotItsBoardObjects()
    {
        Crossword cw = new Crossword { question = new List<Question> { Q("N", true) } };
        cw.question[0].openText = "AB";
        cw.question[0].cells = new List<UnityEngine.GameObject>();
        cw.preloadQuestions = new List<Question> { cw.question[0] };

        string json = JsonConvert.SerializeObject(cw);
        Crossword back = JsonConvert.DeserializeObject<Crossword>(json);

        // A new Crossword starts with -1 as selectedQuestion. After the round trip,
        // preloadQuestions and each question's cells come back null, while openText and isSolved
        // are kept.
        Assert.Equal(-1, new Crossword().selectedQuestion);
        Assert.Null(back.preloadQuestions);
        Assert.Null(back.question[0].cells);
        Assert.Equal("AB", back.question[0].openText);
        Assert.True(back.question[0].isSolved);
    }
}
