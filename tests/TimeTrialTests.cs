using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimeTrialTests
{
    /// <summary>Prefs of a player who has completed the first package.</summary>
    public static object FirstPackageDone(int coins = 100)
    {
        JArray data = JArray.Parse(File.ReadAllText(Path.Combine(Resources.Root, "crosswords/categoryAllNew.json")));
        JObject first = (JObject)data[0]["package"][0];
        first["progress"] = 100;
        foreach (JToken q in first["crossword"].SelectMany(cw => cw["question"]))
        {
            q["isSolved"] = true;
            q["openText"] = q["answer_true"];
        }
        return new { firstPlay = 1, appVersion = 1, initVersion = 1, beta = 1, lp = coins, cwData = data.ToString() };
    }

    static GameRun List(int coins = 100)
    {
        GameRun game = new GameRun(FirstPackageDone(coins));
        game.WaitForScene("Home");
        game.Do("CategoryManager.OpenTimeTrial");
        game.WaitForScene("SelectLevelTimeTrial");
        return game;
    }

    static Question Current
    {
        get { return TimeTrialManager.Instance.questions[TimeTrialManager.Instance.currentQuestionId]; }
    }

    static void AnswerCurrent(GameRun game)
    {
        game.Wait(1);
        Question q = Current;
        for (int i = 0; i < q.cells.Count; i++)
        {
            if (!q.cells[i].GetComponent<CellScript>().isOpen) game.Do("@\"" + q.answer_true[i] + "\" AnswerBtnScript.OnClick");
        }
        game.Wait(1);
    }

    [Fact]
    public void ARoundIsPlayedWithItsHelpsAndItsRewardsAreClaimed()
    {
        using (GameRun game = List())
        {
            TimeTrialButton[] challenges = game.All<TimeTrialButton>();
            Assert.True(challenges[0].isOpen);
            Assert.False(challenges[1].isOpen);
            Assert.Equal("5", challenges[0].rewardPointTexts[0].text);

            game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
            game.WaitForScene("Time Trial");
            TimeTrialManager round = TimeTrialManager.Instance;
            Assert.Equal(13, round.questions.Count);

            AnswerCurrent(game);
            Assert.Equal(1, round.score);
            AnswerCurrent(game);
            Assert.Equal(2, round.score);

            Question before = Current;
            game.Do("TimeTrialManager.OnClick_PayHelp reveal");
            game.Wait(0.5f);
            Assert.Equal(97, GlobalScript.Instance.coinCurrent);
            Assert.Equal(2, before.cells.Count(c => c.GetComponent<CellScript>().isOpen));

            game.Do("TimeTrialManager.HelpSkip");
            Assert.NotSame(before, Current);
            Assert.Equal(0, GlobalScript.Instance.totalHelpSkip);
            Assert.Equal(2, round.score);

            game.Wait(round.timerCounter + 1);
            Assert.True(round.extendOfferPanelA.activeSelf);
            game.Do("TimeTrialManager.HelpExtend");
            Assert.True(round.alreadyExtend);
            game.Wait(1);
            Assert.InRange(round.timerCounter, 8, 10);
            AnswerCurrent(game);
            Assert.Equal(3, round.score);

            game.Wait(12);
            Assert.False(round.extendOfferPanelA.activeSelf);
            Assert.True(round.completePanel.activeSelf);
            game.Wait(2);
            Assert.Equal("3 SOAL BERHASIL TERJAWAB!", round.congratsText.text);
            Assert.Equal("SELAMAT!", round.headerText.text);
            Assert.Equal(97 + 5, GlobalScript.Instance.coinCurrent);
            Assert.True(GlobalScript.Instance.timeTrialEvents[0].rewards[0].isClaimed);
            Assert.False(GlobalScript.Instance.timeTrialEvents[0].rewards[1].isClaimed);
            Assert.Equal(3, GlobalScript.Instance.timeTrialEvents[0].maxScores);

            game.Do("@giftSpine SolmeLioSpine.StartGiftOpenSequences");
            game.Wait(2);
            game.Do("TimeTrialManager.OnClick_Back");
            game.WaitForScene("SelectLevelTimeTrial");
            Assert.True(game.All<TimeTrialButton>()[0].checkOverlays[0].activeSelf);

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Assert.True(GlobalScript.Instance.timeTrialEvents[0].rewards[0].isClaimed);
                Assert.Equal(3, GlobalScript.Instance.timeTrialEvents[0].lastScores);
                Assert.Equal(0, GlobalScript.Instance.totalHelpSkip);
                Assert.Equal(0, GlobalScript.Instance.totalHelpExtend);
            }
        }
    }
}
