/*
 * Exercises the in-level helps by driving a running game through GameRun. Do issues UI handlers by
 * name as text commands, Wait advances game time, and the asserts read Question, CrosswordManager
 * and GlobalScript state. Most tests start from Play.Sarapan, which opens a level with a
 * five-letter question selected whose answer is PASAR and whose second cell starts open ("_A___").
 * Coin costs come from GlobalScript or from the lp pref, so each expected balance is worked out
 * from those values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HelpTests
{

    [Fact]
    public void RevealOpensTheFirstClosedCellTakesItsLetterOutOfThePoolAndCompletesTheQuestion()
    {
        // With default prefs the selected question reads "_A___", so the first closed cell is
        // index 0 and the first reveal must fill it with P.
        using (GameRun game = Play.Sarapan())
        {
            Question q = Play.Selected;
            int coins = GlobalScript.Instance.coinCurrent;

            // RevealLetter only chooses the help and opens its confirmation. PayHelp commits it,
            // so both calls are needed, in this order.
            game.Do("CrosswordManager.OnClick_RevealLetter", "CrosswordManager.OnClick_PayHelp");
            game.Wait(0.5f);
            Assert.Equal("PA___", q.openText);
            // The price is read from GlobalScript.coinReveal rather than written as a number, so
            // the check holds if that value changes.
            Assert.Equal(coins - GlobalScript.Instance.coinReveal, GlobalScript.Instance.coinCurrent);
            // answerChars is the letter pool. With the cell that started open and this revealed P,
            // two entries are now marked '*'.
            Assert.Equal(2, q.answerChars.Count(c => c == '*'));

            // PayHelp is issued alone here. Each call opens one more closed cell (indices 2, 3 and
            // 4), so three calls finish the word.
            for (int i = 0; i < 3; i++)
            {
                game.Do("CrosswordManager.OnClick_PayHelp");
                game.Wait(0.5f);
            }
            Assert.Equal("PASAR", q.openText);
            // Checks the text drawn in each cell as well as the model's openText, so the view and
            // the data have to agree.
            Assert.Equal("PASAR", string.Concat(q.cells.Select(c => c.GetComponentInChildren<Text>().text)));
            Assert.True(q.isSolved);
            // The reason panel slides in. A y above -1000 after one second counts as on screen.
            game.Wait(1);
            Assert.True(CrosswordManager.Instance.reasonPanel.transform.GetChild(0).localPosition.y > -1000);
        }

        // A reveal of the selected cell with only filled cells after it moves the selection on,
        // so the next letter does not overwrite the revealed one.
        using (GameRun game = Play.Sarapan())
        {
            Question q = Play.Selected;
            // Indices of the cells still closed at the start. For "_A___" this gives {0, 2, 3, 4}.
            int[] closed = Enumerable.Range(0, q.cells.Count).Where(i => !q.cells[i].GetComponent<CellScript>().isOpen).ToArray();
            // Rotates the correct letters by one place. Cells 2, 3, 4 and 0 give "SARP", so typing
            // it fills cells 0, 2, 3 and 4 with S, A, R and P, and every closed cell holds a wrong
            // letter.
            string wrong = string.Concat(closed.Skip(1).Concat(closed.Take(1)).Select(i => q.answer_true[i]));
            game.Wait(1);
            // The "@\"X\"" prefix targets the answer button labelled with that letter.
            foreach (char letter in wrong) game.Do("@\"" + letter + "\" AnswerBtnScript.OnClick");
            game.Wait(1);
            // Selects the first closed cell, so the reveal goes there and every cell after it is
            // already filled.
            game.Do("@" + q.cells[closed[0]].name + " CellScript.Clicked");
            game.Wait(0.5f);
            game.Do("CrosswordManager.OnClick_RevealLetter", "CrosswordManager.OnClick_PayHelp");
            game.Wait(0.5f);
            game.Do("@\"" + wrong[0] + "\" AnswerBtnScript.OnClick");
            // The revealed cell keeps its correct letter, and the typed S lands in the next closed
            // cell instead.
            Assert.Equal(q.answer_true[closed[0]].ToString(), q.cells[closed[0]].GetComponentInChildren<Text>().text);
            Assert.Equal(wrong[0].ToString(), q.cells[closed[1]].GetComponentInChildren<Text>().text);
        }
    }

    [Fact]
    public void SolveFillsTheQuestionForCoinsAndIsOffWhenCoinsAreShort()
    {
        // firstPlay = 1 skips the tutorial, and lp seeds the coin balance at 60.
        using (GameRun game = Play.Sarapan(new { firstPlay = 1, lp = 60 }))
        {
            Question q = Play.Selected;
            game.Do("CrosswordManager.OnClick_SolveQuestion");
            // 60 coins cover the solve price, so the confirmation's pay button is enabled.
            Assert.True(CrosswordManager.Instance.payCoinButton.GetComponent<Button>().interactable);
            game.Do("CrosswordManager.OnClick_PayHelp");
            game.Wait(1);
            Assert.True(q.isSolved);
            // Expected balance: 60 minus the solve price of 50, plus one coin that comes back once
            // the question is solved, gives 11.
            Assert.Equal(60 - 50 + 1, GlobalScript.Instance.coinCurrent);

            game.Do("CrosswordManager.OnClick_SolveQuestion");
            // With 11 coins the second solve is unaffordable, so the pay button is disabled.
            Assert.False(CrosswordManager.Instance.payCoinButton.GetComponent<Button>().interactable);
            game.Wait(1);
            // Player.Execute reports false because the pay button labelled with the price 50
            // cannot be clicked.
            Assert.False(Player.Execute("@\"50\" CrosswordManager.OnClick_PayHelp"));
            game.Do("CrosswordManager.CloseHelpConfirmPanel");
            game.Wait(1);
            game.Do("CrosswordManager.OnClick_RevealLetter");
            game.Wait(1);
            // A reveal costs 1, so it still goes through with 11 coins and leaves 10.
            game.Do("@\"1\" CrosswordManager.OnClick_PayHelp");
            Assert.Equal(60 - 50 + 1 - 1, GlobalScript.Instance.coinCurrent);
        }
    }

    [Fact]
    public void ARevealWithTooFewCoinsOpensTheCoinWarningAndBackClosesIt()
    {
        // lp = 0 starts the level with no coins at all.
        using (GameRun game = Play.Sarapan(new { firstPlay = 1, lp = 0 }))
        {
            GameObject warning = CrosswordManager.Instance.coinWarningPanel;
            // Paying without coins opens the coin warning in place of the reveal.
            game.Do("CrosswordManager.OnClick_RevealLetter", "CrosswordManager.OnClick_PayHelp");
            Assert.True(warning.activeSelf);
            // The letter was not revealed: openText still shows only the cell that started open.
            Assert.Equal("_A___", Play.Selected.openText);
            // "back" simulates the device back key. It must close the warning and also clear the
            // global panelActive flag.
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(warning.activeSelf);
            Assert.False(GlobalScript.Instance.panelActive);
        }
    }

    [Fact]
    public void NoVideoAvailableShowsTheWarning()
    {
        // The run is built directly, not through Play.Sarapan, so the fill failures are in place
        // before Home and the level load.
        using (GameRun game = new GameRun(new { firstPlay = 1 }))
        {
            // Every video network is made to report no fill, so none of them can serve a video.
            YouAPPiSDK.Api.YouAppi.FailToFill = true;
            UnityEngine.Advertisements.Advertisement.FailToFill = true;
            GoogleMobileAds.Api.AdStandIn.FailToFill = true;
            game.WaitForScene("Home");
            Play.OpenLevel(game, "Sarapan");

            game.Do("CrosswordManager.OnClick_VideoAds");
            Assert.Equal("Iklan belum tersedia", CrosswordManager.Instance.videoAdsStatusText.text);
            // No video means no reward, so the question stays as it started.
            Assert.Equal("_A___", Play.Selected.openText);
        }
    }

    [Fact]
    public void AVideoRevealsALetterWhenFinishedAndWarnsWhenSkipped()
    {
        using (GameRun game = Play.Sarapan())
        {
            Question q = Play.Selected;
            CrosswordManager board = CrosswordManager.Instance;

            // The status text shows the loading message at once. The finished video then reveals
            // one letter, the same as a paid reveal.
            game.Do("CrosswordManager.OnClick_VideoAds");
            Assert.Equal("Memuat iklan", board.videoAdsStatusText.text);
            game.Wait(2);
            Assert.Equal("PA___", q.openText);
            Assert.Equal(2, q.answerChars.Count(c => c == '*'));
            Assert.False(board.videoAdsWarningPanel.activeSelf);

            // ViewerSkips makes the next YouAppi video end as skipped, which gives a warning and
            // no letter.
            YouAPPiSDK.Api.YouAppi.ViewerSkips = true;
            game.Do("CrosswordManager.OnClick_VideoAds");
            game.Wait(2);
            Assert.Equal("Harap tonton sampai selesai!", board.videoAdsStatusText.text);
            Assert.Equal("PA___", q.openText);
        }
    }

    [Fact]
    public void TheBonusCoinIsClaimedOnceAfterItsQuestionIsSolved()
    {
        using (GameRun game = Play.Sarapan())
        {
            // In this level's data, the third question of the crossword carries the bonus coin.
            Question sate = CrosswordManager.Instance.crossword.question[2];
            Assert.True(sate.hasBonus);
            // The bonus coin cannot be claimed until its question is solved.
            Assert.False(sate.bonusCoin.GetComponent<Button>().interactable);

            // Together these two helpers leave question 2 solved, as the next assert checks.
            Play.Answer(game);
            Play.TypeAnswer(game);
            Assert.True(sate.isSolved);
            Assert.True(sate.bonusCoin.GetComponent<Button>().interactable);
            int coins = GlobalScript.Instance.coinCurrent;
            // The handler receives the bonus coin object's name as its argument.
            game.Do("CrosswordManager.OnClick_BonusCoin " + sate.bonusCoin.name);
            Assert.Equal(coins + 5, GlobalScript.Instance.coinCurrent);
            Assert.True(sate.bonusClaimed);
            // The claim is saved in the cwData pref. Spaces and newlines are stripped, so the JSON
            // formatting does not affect the match.
            Assert.Contains("\"bonusClaimed\":true", PlayerPrefs.GetString("cwData").Replace(" ", "").Replace("\n", ""));
        }
    }

    [Fact]
    public void ShareHandsTheQuestionToNativeShareAndLocksBothButtonsForTwoSeconds()
    {
        using (GameRun game = Play.Sarapan())
        {
            CrosswordManager board = CrosswordManager.Instance;
            // Shares from shareAskButton, and both share buttons lock together.
            game.Do("CrosswordManager.ShareSocmed shareAskButton");
            // NativeShare.Shared records each share, and Single also proves exactly one happened.
            // The text is the letter count, the question text, a newline and the share link.
            Assert.Equal("5 Huruf - " + Play.Selected.question_text + "\nhttp://share.example/crossword", NativeShare.Shared.Single());
            Assert.False(board.shareButton.GetComponent<Button>().interactable);
            Assert.False(board.shareAskButton.GetComponent<Button>().interactable);
            // The buttons unlock after two seconds, and 2.1 leaves a margin over that.
            game.Wait(2.1f);
            Assert.True(board.shareButton.GetComponent<Button>().interactable);
        }
    }
}
