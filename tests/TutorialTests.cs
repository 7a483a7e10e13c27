/*
 * Drives the tutorial scene through GameRun and the Play helpers, checking the guide step, the
 * tutorial coin balance and the selected clue after each scripted action. GlobalScript keeps the
 * tutorial balance in coinCurrentTutor, which starts at 10 here, apart from coinCurrent. Coin
 * changes reach the real balance only while firstPlay is unset. The rule tests step the
 * TutorialManager guide directly and check that back toggles the tutorial warning together with
 * GlobalScript.panelActive.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void TheTutorialIsPlayedFromTheFirstLaunchToHome()
    {
        using (GameRun game = Play.Tutorial())
        {
            TutorialManager guide = TutorialManager.Instance;
            Assert.Equal(10, GlobalScript.Instance.coinCurrentTutor);
            Assert.Equal("Udang", Play.Selected.answer_true.ToSentenceCase());

            // Typing the correct answer moves the guide to step 1 and adds one tutorial coin, so
            // 10 becomes 11.
            Play.TypeAnswer(game);
            Assert.Equal(1, guide.currentSequence);
            Assert.Equal(11, GlobalScript.Instance.coinCurrentTutor);
            // The guide waits for the reason panel to close, and the one-second wait lets the next
            // clue load before it is checked against GAJAH.
            game.Do("CrosswordManager.CloseReasonPanel");
            game.Wait(1);
            Assert.Equal(2, guide.currentSequence);
            Assert.Equal("GAJAH", Play.Selected.answer_true);

            // Revealing a letter and paying for it takes one tutorial coin, so 11 goes back to 10,
            // and moves the guide to step 3.
            game.Do("CrosswordManager.OnClick_RevealLetter", "CrosswordManager.OnClick_PayHelp");
            game.Wait(1);
            Assert.Equal(3, guide.currentSequence);
            Assert.Equal(10, GlobalScript.Instance.coinCurrentTutor);
            // After the paid reveal and the ad reveal, openText shows three letters and
            // underscores for the rest.
            game.Do("CrosswordManager.OnClick_VideoAds");
            game.Wait(1);
            Assert.Equal(4, guide.currentSequence);
            Assert.Equal("GAJ__", Play.Selected.openText);

            // Two more answers finish the puzzle, so the complete panel shows and the tutorial
            // balance reaches 32.
            Play.Answer(game);
            Assert.Equal(5, guide.currentSequence);
            Play.Answer(game);
            Assert.True(CrosswordManager.Instance.completePanel.activeSelf);
            Assert.Equal(32, GlobalScript.Instance.coinCurrentTutor);

            // The gift animation on the object named giftSpine gets two seconds to play, and next
            // level then leads to Home and stores firstPlay as 1.
            game.Do("@giftSpine SolmeLioSpine.StartGiftOpenSequences");
            game.Wait(2);
            game.Do("ButtonScript.OnClick_NextLevel");
            game.WaitForScene("Home");
            Assert.Equal(1, PlayerPrefs.GetInt("firstPlay"));
            // With firstPlay already stored, a restart must open Home instead of the tutorial.
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
            }
        }
    }
}

public class TutorialRuleTests
{
    [Fact]
    public void GuideStepsStopAtBothEndsAndTheLastHidesThePointer()
    {
        using (GameRun game = Play.Tutorial())
        {
            TutorialManager guide = TutorialManager.Instance;

            // Stepping back at step 0 stays at 0 instead of going negative.
            guide.PrevPointerPos();
            Assert.Equal(0, guide.currentSequence);
            Assert.False(guide.panelAnswer.enabled);

            // Seven forward steps from 0 still stop at 5, so NextPointerPos clamps at the last
            // step. That step shows guideWords[5], hides the pointer and swaps which buttons are
            // enabled.
            for (int i = 0; i < 7; i++) guide.NextPointerPos();
            Assert.Equal(5, guide.currentSequence);
            Assert.Equal(guide.guideWords[5], guide.guideText.text);
            Assert.False(guide.guidePointer.activeSelf);
            Assert.False(guide.btnLontong.enabled);
            Assert.True(guide.btnShare.enabled);

            // The panel is hidden first, to show that stepping back from 5 to 4 leaves it hidden.
            guide.HidePanel();
            guide.PrevPointerPos();
            Assert.Equal(4, guide.currentSequence);
            Assert.False(guide.guidePanel.activeSelf);
            // Moving guidePositions[3] just before stepping back shows that the panel position is
            // read when the step is taken.
            guide.guidePositions[3].position = new Vector3(0, 300, 0);
            guide.PrevPointerPos();
            Assert.Equal(guide.guidePositions[3].position, guide.guidePanel.transform.position);
            Assert.True(guide.btnLontong.enabled);
            Assert.False(guide.btnAds.enabled);
        }
    }

    [Fact]
    public void TutorialCoinsGoToTheTutorialBalanceAndToTheRealOneOnlyBeforeTheFirstPlay()
    {
        using (GameRun game = Play.Tutorial())
        {
            GlobalScript global = GlobalScript.Instance;
            int real = global.coinCurrent;

            // Before the first play, AddCoin raises both balances: the tutorial one from 10 to 15
            // and the real one by 5. SpendCoin(15) then takes the tutorial balance to 0, too
            // little for a reveal, and leaves the real one at its start minus 10.
            global.AddCoin(5);
            Assert.Equal(15, global.coinCurrentTutor);
            Assert.Equal(real + 5, global.coinCurrent);
            global.SpendCoin(15);
            Assert.False(global.EnoughCoinReveal());
            Assert.Equal(real - 10, global.coinCurrent);

            // With firstPlay set, AddCoin(5) moves the tutorial balance from 0 to 5, leaves the
            // real balance unchanged, and a reveal becomes affordable.
            PlayerPrefs.SetInt("firstPlay", 1);
            global.AddCoin(5);
            Assert.Equal(5, global.coinCurrentTutor);
            Assert.Equal(real - 10, global.coinCurrent);
            Assert.True(global.EnoughCoinReveal());
        }

        // A fresh run with firstPlay 0 opens the tutorial scene, and coinCurrent comes from
        // coinInit.
        using (GameRun game = new GameRun(new { firstPlay = 0, lp = 99, coinInit = 20 }))
        {
            game.WaitForScene("Tutorial");
            Assert.Equal(20, GlobalScript.Instance.coinCurrent);
        }
    }

    [Fact]
    public void BackWithNoPanelOpenShowsTheTutorialWarningAndBackClosesIt()
    {
        using (GameRun game = Play.Tutorial())
        {
            GameObject warning = CrosswordManager.Instance.tutorialWarningPanel;

            // The first back, with no other panel open, shows the warning and marks a panel
            // active, and the second back clears both.
            game.Do("back");
            game.Wait(0.5f);
            Assert.True(warning.activeSelf);
            Assert.True(GlobalScript.Instance.panelActive);

            game.Do("back");
            game.Wait(0.5f);
            Assert.False(warning.activeSelf);
            Assert.False(GlobalScript.Instance.panelActive);
        }
    }
}
