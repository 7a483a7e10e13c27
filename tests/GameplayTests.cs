/*
 * Plays the game end to end. Each test starts a GameRun through Play.Sarapan or Play.Home, sends
 * commands with Do (a bare Type.Method with an optional argument, or one aimed at a named object
 * with '@'), lets time pass with Wait and WaitForScene, and reads state through the static
 * Instance objects. Restart begins a new run, whose state shows what the first run saved. Prefs
 * hands a run its stored data.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameplayTests
{
    [Fact]
    public void ACrosswordIsPlayedToCompletionAndTheNextOneOpens()
    {
        using (GameRun game = Play.Sarapan())
        {
            CrosswordManager board = CrosswordManager.Instance;
            Assert.Equal(Play.Selected.question_text.ToSentenceCase(), board.questionText.text);
            int coins = GlobalScript.Instance.coinCurrent;

            // A wrong answer flashes red and keeps its letters, one is taken back with Backspace.
            Question first = Play.Selected;
            // The answer reversed has the right letters in the wrong order, so every cell is
            // filled but the question stays unsolved.
            string wrong = new string(first.answer_true.Reverse().ToArray());
            Play.TypeAnswer(game, wrong);
            Assert.False(first.isSolved);
            Assert.Equal(wrong.Last().ToString(), first.cells.Last().GetComponentInChildren<Text>().text);
            // Backspace takes back only the last letter, and that cell is empty after half a
            // second.
            game.Do("CrosswordManager.Backspace deleteButton");
            game.Wait(0.5f);
            Assert.Equal("", first.cells.Last().GetComponentInChildren<Text>().text);
            // The wrong letters still on the board sit in cells that are filled but not open; each
            // of them is tapped before the wait below.
            for (int i = 0; i < first.cells.Count; i++)
            {
                if (!first.cells[i].GetComponent<CellScript>().isOpen && first.cells[i].GetComponent<CellScript>().isFilled)
                    game.Do("@" + first.cells[i].name + " CellScript.Clicked");
            }
            // After the wait, Play.Answer is called until no question is left unsolved, which must
            // bring up the complete panel.
            game.Wait(0.5f);

            while (Play.UnsolvedCount > 0) Play.Answer(game);

            Assert.True(board.completePanel.activeSelf);
            Assert.Equal(board.bonusCoinTotal.ToString(), board.bonusCoinText.text);
            int solved = board.crossword.totalQuestion(false);
            // Coins rise by coinCorrect for each non-preload question, plus the bonus. For
            // example, 100 coins, 4 questions, coinCorrect 5 and bonus 12 would end at 100 + 20 +
            // 12 = 132.
            Assert.Equal(coins + solved * GlobalScript.Instance.coinCorrect + board.bonusCoinTotal, GlobalScript.Instance.coinCurrent);

            game.Do("@giftSpine SolmeLioSpine.StartGiftOpenSequences");
            game.Wait(2);
            Assert.All(board.coinBox.Cast<Transform>(), coin => Assert.False(coin.gameObject.activeSelf));
            game.Do("ButtonScript.OnClick_NextLevel");
            game.Wait(0.5f);
            Assert.Equal("Kebun", CrosswordManager.Instance.crossword.crossword_title);

            // After a restart the first level shows solved/solved, the second is open because the
            // first is solved, and the third stays closed.
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                later.Do("PackageButton.OnClick");
                later.WaitForScene("SelectLevel");
                later.Wait(1);
                LevelButton[] levels = later.All<LevelButton>();
                Assert.Equal(solved + "/" + solved, levels[0].textProgress.text);
                Assert.True(levels[1].isOpen);
                Assert.False(levels[2].isOpen);
            }
        }
    }
}

public class GameplayRuleTests
{

    static Question Q(int index)
    {
        return CrosswordManager.Instance.crossword.question[index];
    }

    [Fact]
    public void CheckCompleteMovesToACrossingQuestionThenToOneTouchingASolvedOneThenAtRandom()
    {
        using (GameRun game = Play.Sarapan())
        {
            CrosswordManager board = CrosswordManager.Instance;
            Crossword cw = board.crossword;
            Assert.Equal(1, board.selectedQuestionId);

            // Question 2 crosses question 1 (see the crossing-cell test), so solving 1 moves the
            // selection there.
            Q(1).isSolved = true;
            board.CheckComplete(cw);
            Assert.Equal(2, board.selectedQuestionId);

            // With 1, 3 and 4 solved and 4 selected, the move lands on 2 by the second rule in the
            // test name, and the choice is also stored in the crossword's selectedQuestion.
            Q(3).isSolved = true;
            Q(4).isSolved = true;
            board.SelectQuestion(4);
            board.CheckComplete(cw);
            Assert.Equal(2, board.selectedQuestionId);
            Assert.Equal(2, cw.selectedQuestion);

            // With every intersection list emptied, neither of the first two rules can apply, so
            // the pick is random and either unsolved question, 2 or 3, is accepted.
            Q(3).isSolved = false;
            foreach (Question q in cw.question) q.intersectQuestion.Clear();
            board.CheckComplete(cw);
            Assert.Contains(board.selectedQuestionId, new[] { 2, 3 });
        }
    }

    [Fact]
    public void TheLetterPoolHoldsTheAnswerAndTheExtrasEvenlyWithOpenLettersCrossedOut()
    {
        using (GameRun game = Play.Sarapan())
        {
            CrosswordManager board = CrosswordManager.Instance;
            Question pasar = Q(1);
            // The second letter of the five-letter answer is open. The pool holds eight
            // characters, with that one open letter crossed out as '*'.
            pasar.openText = "_A___";

            string pool = board.RandomAnswer(pasar);
            Assert.Equal(8, pool.Length);
            Assert.Equal(1, pool.Count(c => c == '*'));
            string letters = new string(pool.Where(c => c != '*').OrderBy(c => c).ToArray());
            // Assert.Contains only checks presence, so the repeated P needs just one P in the
            // pool.
            foreach (char c in "PSARNLP".OrderBy(c => c)) Assert.Contains(c, letters);

            // Each open letter crosses out one matching pool letter. "A_A" has two open A's and
            // turns "XAYA" into "X*Y*". "A__" removes only the first of two A's. "__" changes
            // nothing.
            Assert.Equal("X*Y*", board.CheckOpenText("A_A", "XAYA"));
            Assert.Equal("*AB", board.CheckOpenText("A__", "AAB"));
            Assert.Equal("AB", board.CheckOpenText("__", "AB"));
        }
    }

    [Fact]
    public void ACrossingCellIsSharedAndASecondTapSwitchesQuestion()
    {
        using (GameRun game = Play.Sarapan())
        {
            CrosswordManager board = CrosswordManager.Instance;
            // The fourth cell of question 1 is the same object as the second cell of question 2.
            // It lists both questions, and each question records the other as crossing.
            GameObject crossing = Q(1).cells[3];
            Assert.Same(crossing, Q(2).cells[1]);
            Assert.Equal(new[] { 1, 2 }, crossing.GetComponent<CellScript>().questionList.ToArray());
            Assert.Contains(2, Q(1).intersectQuestion);
            Assert.Contains(1, Q(2).intersectQuestion);

            // With question 1 selected, the first tap on the shared cell switches to 2 and the
            // second tap switches back.
            game.Do("@" + crossing.name + " CellScript.Clicked");
            Assert.Equal(2, board.selectedQuestionId);
            game.Do("@" + crossing.name + " CellScript.Clicked");
            Assert.Equal(1, board.selectedQuestionId);
        }
    }

    [Fact]
    public void ALevelOpensWhenThePreviousIsSolvedOrItHasAnswersAndProgressIsAPercentage()
    {
        using (GameRun game = Play.Home())
        {
            // One solved question in the third crossword opens that level while the second stays
            // closed. Progress is a whole percentage, and the level screen shows the same number.
            Package package = GlobalScript.Instance.categories[0].package[0];
            package.crossword[2].question[1].isSolved = true;

            game.Do("PackageButton.OnClick");
            game.WaitForScene("SelectLevel");
            game.Wait(1);
            LevelButton[] levels = game.All<LevelButton>();
            Assert.True(levels[0].isOpen);
            Assert.False(levels[1].isOpen);
            Assert.True(levels[2].isOpen);
            Assert.Equal(8, package.progress);
            Assert.Equal("8", LevelManager.Instance.textProgress.text);

            game.Do("@\"Kebun\" LevelButton.OnClick");
            game.Wait(0.5f);
            Assert.Equal("SelectLevel", game.Scene);

            // Once every question of the first crossword is solved, reloading SelectLevel opens
            // the second level and progress rises to 38.
            foreach (Question q in package.crossword[0].question) q.isSolved = true;
            game.Do("ButtonScript.GoToScene SelectLevel");
            game.WaitForScene("SelectLevel");
            game.Wait(1);
            Assert.True(game.All<LevelButton>()[1].isOpen);
            Assert.Equal(38, package.progress);
        }
    }

    static JArray SavedData()
    {
        return JArray.Parse(File.ReadAllText(Path.Combine(Resources.Root, "crosswords/categoryAllNew.json")));
    }

    /// <summary>
    /// The four flags are all 1, and cwData holds the whole category array as JSON text.
    /// </summary>
    static object Prefs(JArray data)
    {
        return new { firstPlay = 1, appVersion = 1, initVersion = 1, beta = 1, cwData = data.ToString() };
    }

    [Fact]
    public void ACrosswordSavedWithoutQuestionsIsLoadedFromItsOwnFile()
    {
        JArray data = SavedData();
        // The first crossword is saved with an empty question list. Opening the package must load
        // its five questions again and still show three levels.
        data[0]["package"][0]["crossword"][0]["question"] = new JArray();
        using (GameRun game = Play.Home(Prefs(data)))
        {
            game.Do("PackageButton.OnClick");
            game.WaitForScene("SelectLevel");
            game.Wait(1);
            Assert.Equal(5, GlobalScript.Instance.categories[0].package[0].crossword[0].question.Count);
            Assert.Equal(3, game.All<LevelButton>().Length);
        }
    }

    [Fact]
    public void ACrosswordLoadedWithItsLastQuestionAllOpenIsCompletedWithItsBonus()
    {
        JArray data = SavedData();
        JToken[] questions = data[0]["package"][0]["crossword"][0]["question"].ToArray();
        // Every question gets its answer as openText, but only the last is left unsolved, so the
        // loaded board is already full. Loading it must complete the crossword and pay the bonus
        // of 12, giving 20 + 12 coins.
        foreach (JToken q in questions)
        {
            q["openText"] = q["answer_true"];
            q["isSolved"] = q != questions.Last();
        }
        using (GameRun game = Play.Sarapan(Prefs(data)))
        {
            Assert.True(CrosswordManager.Instance.completePanel.activeSelf);
            Assert.Equal(12, CrosswordManager.Instance.bonusCoinTotal);
            Assert.Equal(20 + 12, GlobalScript.Instance.coinCurrent);
        }
    }

    [Fact]
    public void AHalfSolvedCrosswordIsRestoredAfterLeavingAndAfterARestart()
    {
        using (GameRun game = Play.Sarapan())
        {
            // One question is answered, then the reveal and pay-help commands run, leaving the
            // selected question at "SA__".
            Play.Answer(game);
            game.Do("CrosswordManager.OnClick_RevealLetter", "CrosswordManager.OnClick_PayHelp");
            game.Wait(1);
            int selected = CrosswordManager.Instance.selectedQuestionId;
            string open = Play.Selected.openText;
            Assert.Equal("SA__", open);

            // Leaving with back and reopening Sarapan must bring back the same selection, its open
            // letters, the solved question and the letter in its first cell.
            game.Do("back");
            game.WaitForScene("SelectLevel");
            game.Do("@\"Sarapan\" LevelButton.OnClick");
            game.WaitForScene("Gameplay");
            Assert.Equal(selected, CrosswordManager.Instance.selectedQuestionId);
            Assert.Equal(open, Play.Selected.openText);
            Assert.True(Q(1).isSolved);
            Assert.Equal("S", Play.Selected.cells[0].GetComponentInChildren<Text>().text);

            // After a restart the same state comes back from saved data, with one non-preload
            // question solved.
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Play.OpenLevel(later, "Sarapan");
                Assert.Equal(selected, CrosswordManager.Instance.selectedQuestionId);
                Assert.Equal(open, Play.Selected.openText);
                Assert.True(Q(1).isSolved);
                Assert.Equal(1, GlobalScript.Instance.categories[0].package[0].crossword[0].solvedQuestion(false));
            }
        }
    }
}

public class GoldGiftTests
{
    [Fact]
    public void TheLastCrosswordLeadsBackToTheListWhereTheGoldGiftPaysOnce()
    {
        using (GameRun game = Play.Home())
        {
            Package package = GlobalScript.Instance.categories[0].package[0];
            // Every question in the package is solved except the one with question_id 16 in the
            // third crossword, and the gift button stays disabled meanwhile.
            foreach (Crossword cw in package.crossword)
                foreach (Question q in cw.question) q.isSolved = cw != package.crossword[2] || q.question_id != 16;

            game.Do("PackageButton.OnClick");
            game.WaitForScene("SelectLevel");
            Assert.False(game.Get<GoldGiftScript>().giftImage.GetComponent<Button>().interactable);
            game.Do("@\"Kampung\" LevelButton.OnClick");
            game.WaitForScene("Gameplay");
            // Tapping cell btn-0-1 selects the ROTI question, which Play.Answer then solves.
            game.Do("@btn-0-1 CellScript.Clicked");
            Assert.Equal("ROTI", Play.Selected.answer_true);
            Play.Answer(game);
            // NextLevel from the last crossword returns to SelectLevel, where the rate panel is
            // shown first and is turned down.
            game.Do("ButtonScript.OnClick_NextLevel");
            game.WaitForScene("SelectLevel");
            game.Wait(1);
            Assert.True(GlobalScript.Instance.showRate);
            Assert.True(RatePanel.Instance.ratePanel.activeSelf);
            game.Do("RatePanel.OnClick_No");
            game.Wait(0.5f);

            GoldGiftScript gift = game.Get<GoldGiftScript>();
            Assert.True(gift.giftImage.GetComponent<Button>().interactable);
            int coins = GlobalScript.Instance.coinCurrent;
            // The reward panel appears between half a second and a second and a half after the
            // gift is opened.
            game.Do("GoldGiftScript.OpenGift");
            game.Wait(0.5f);
            Assert.False(gift.rewardPanel.activeSelf);
            game.Wait(1);
            Assert.True(gift.rewardPanel.activeSelf);
            Assert.Equal("50", gift.rewardObjects[0].rewardText.text);
            // Claim is sent twice but pays 50 only once.
            game.Do("GoldGiftScript.OnClick_Claim", "GoldGiftScript.OnClick_Claim");
            Assert.Equal(coins + 50, GlobalScript.Instance.coinCurrent);

            // After a restart the gift stays disabled and the package is marked goldGiftClaimed.
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                later.Do("PackageButton.OnClick");
                later.WaitForScene("SelectLevel");
                Assert.False(later.Get<GoldGiftScript>().giftImage.GetComponent<Button>().interactable);
                Assert.True(GlobalScript.Instance.selectedPackage.goldGiftClaimed);
            }
        }
    }
}
