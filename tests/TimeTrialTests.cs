/*
 * Covers the time trial. TimeTrialTests plays a whole round with its helps and rewards, and
 * TimeTrialListTests covers the challenge list: reward refresh, help restock, checkpoint unlocks,
 * daily rewards with hat bonuses, hat purchases and the timer extension. Each test starts from
 * prefs where the first package is complete, so the first challenge is open, then drives the list
 * or round through command strings. Current and the round helpers read TimeTrialManager's question
 * list by currentQuestionId.
 */
using System;
using System.Globalization;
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
        // Reads the bundled crossword data. For the first package it sets progress to 100, marks
        // every question solved with its openText set to its answer, and saves the result back as
        // cwData.
        JArray data = JArray.Parse(File.ReadAllText(Path.Combine(Resources.Root, "crosswords/categoryAllNew.json")));
        JObject first = (JObject)data[0]["package"][0];
        first["progress"] = 100;
        foreach (JToken q in first["crossword"].SelectMany(cw => cw["question"]))
        {
            q["isSolved"] = true;
            q["openText"] = q["answer_true"];
        }
        // beta = 1 is present here. In the older-install Home test its absence triggered the beta
        // reward.
        return new { firstPlay = 1, appVersion = 1, initVersion = 1, beta = 1, lp = coins, cwData = data.ToString() };
    }

    static GameRun List(int coins = 100)
    {
        // Opens Home with first-package prefs and goes on to the challenge list. The caller
        // disposes the run.
        GameRun game = Play.Home(FirstPackageDone(coins));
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
        // Lets the question settle first, then types the correct letter for each closed cell, and
        // waits again so the next question is loaded.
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
            // Challenge 1's rewards in order: coins, syrup, coins, coins.
            Assert.Equal(new[] { "koin", "sirup", "koin", "koin" }, challenges[0].rewardImages.Select(i => i.sprite.name));
            Assert.False(TimeTrialLevelManager.Instance.btnConvertBendera.activeInHierarchy);

            game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
            game.WaitForScene("Time Trial");
            TimeTrialManager round = TimeTrialManager.Instance;
            // A round holds 13 questions.
            Assert.Equal(13, round.questions.Count);

            AnswerCurrent(game);
            Assert.Equal(1, round.score);
            AnswerCurrent(game);
            Assert.Equal(2, round.score);

            Question before = Current;
            // A reveal during a round costs 3 coins (100 to 97) and opens one more cell, leaving
            // two open.
            game.Do("TimeTrialManager.OnClick_PayHelp reveal");
            game.Wait(0.5f);
            Assert.Equal(97, GlobalScript.Instance.coinCurrent);
            Assert.Equal(2, before.cells.Count(c => c.GetComponent<CellScript>().isOpen));

            game.Do("TimeTrialManager.HelpSkip");
            // A skip moves to another question without scoring. The skip stock drops to 0, so the
            // run started with one.
            Assert.NotSame(before, Current);
            Assert.Equal(0, GlobalScript.Instance.totalHelpSkip);
            Assert.Equal(2, round.score);

            // Running out the timer brings up the extension offer.
            game.Wait(round.timerCounter + 1);
            Assert.True(round.extendOfferPanelA.activeSelf);
            game.Do("TimeTrialManager.HelpExtend");
            Assert.True(round.alreadyExtend);
            game.Wait(1);
            // An extension adds ten seconds, and after the one-second wait 8 to 10 remain.
            Assert.InRange(round.timerCounter, 8, 10);
            AnswerCurrent(game);
            Assert.Equal(3, round.score);

            game.Wait(12);
            // After the extension the timer runs out with no second offer, and the results panel
            // shows.
            Assert.False(round.extendOfferPanelA.activeSelf);
            Assert.True(round.completePanel.activeSelf);
            game.Wait(2);
            Assert.Equal("3 SOAL BERHASIL TERJAWAB!", round.congratsText.text);
            Assert.Equal("SELAMAT!", round.headerText.text);
            // 3 points reach the first reward, 5 coins (97 + 5), but not the second.
            Assert.Equal(97 + 5, GlobalScript.Instance.coinCurrent);
            Assert.True(GlobalScript.Instance.timeTrialEvents[0].rewards[0].isClaimed);
            Assert.False(GlobalScript.Instance.timeTrialEvents[0].rewards[1].isClaimed);
            Assert.Equal(3, GlobalScript.Instance.timeTrialEvents[0].maxScores);

            game.Do("@giftSpine SolmeLioSpine.StartGiftOpenSequences");
            game.Wait(2);
            game.Do("TimeTrialManager.OnClick_Back");
            game.WaitForScene("SelectLevelTimeTrial");
            // Back on the list, the check overlay marks the claimed reward.
            Assert.True(game.All<TimeTrialButton>()[0].checkOverlays[0].activeSelf);

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Assert.True(GlobalScript.Instance.timeTrialEvents[0].rewards[0].isClaimed);
                Assert.Equal(3, GlobalScript.Instance.timeTrialEvents[0].lastScores);
                // The restart keeps the claimed reward, the last score and the used-up skip and
                // extension stocks.
                Assert.Equal(0, GlobalScript.Instance.totalHelpSkip);
                Assert.Equal(0, GlobalScript.Instance.totalHelpExtend);
            }
        }

        // The challenge notice's play button leaves no panel open; a reveal of the selected cell
        // with only filled cells after it moves the selection on, so the next letter does not
        // overwrite the revealed one.
        using (GameRun game = Play.Home(FirstPackageDone()))
        {
            game.Do("ChallengeNotifPanel.OnClick_Play");
            game.WaitForScene("SelectLevelTimeTrial");
            game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
            game.WaitForScene("Time Trial");
            game.Wait(1);
            Question q = Current;
            int[] closed = Enumerable.Range(0, q.cells.Count).Where(i => !q.cells[i].GetComponent<CellScript>().isOpen).ToArray();
            string wrong = string.Concat(closed.Skip(1).Concat(closed.Take(1)).Select(i => q.answer_true[i]));
            foreach (char letter in wrong) game.Do("@\"" + letter + "\" AnswerBtnScript.OnClick");
            game.Wait(1);
            // Calls Clicked directly on the cell rather than through Do.
            q.cells[closed[0]].GetComponent<CellScript>().Clicked();
            game.Wait(0.5f);
            game.Do("TimeTrialManager.OnClick_PayHelp reveal");
            game.Wait(0.5f);
            game.Do("@\"" + wrong[0] + "\" AnswerBtnScript.OnClick");
            Assert.Equal(q.answer_true[closed[0]].ToString(), q.cells[closed[0]].GetComponentInChildren<Text>().text);
            Assert.Equal(wrong[0].ToString(), q.cells[closed[1]].GetComponentInChildren<Text>().text);

            // A reveal that completes the answer leaves no panel open for the next question.
            while (TimeTrialManager.Instance.score == 0)
            {
                // Keeps paying reveals until the answer completes and the score reaches 1.
                game.Do("TimeTrialManager.OnClick_PayHelp reveal");
                game.Wait(0.5f);
            }
            game.Wait(2);
            Assert.NotSame(q, Current);
            // The next question is loaded, and no panel is left flagged as open.
            Assert.False(GlobalScript.Instance.panelActive);
        }
    }
}

public class TimeTrialListTests
{
    static GameRun List(int coins = 100, object prefs = null)
    {
        // prefs, when given, replace the default first-package prefs, and coins is then ignored.
        return Play.Home(prefs ?? TimeTrialTests.FirstPackageDone(coins));
    }

    static void OpenList(GameRun game)
    {
        game.Do("CategoryManager.OpenTimeTrial");
        game.WaitForScene("SelectLevelTimeTrial");
    }

    [Fact]
    public void ClaimedRewardsAreRefreshedForCoinsOrAVideoAndTooFewCoinsOpenTheShop()
    {
        using (GameRun game = List(15))
        {
            TimeTrialEvent challenge = GlobalScript.Instance.timeTrialEvents[0];
            // Marking the reward claimed before the list opens makes its button show the refresh
            // countdown.
            challenge.rewards[0].isClaimed = true;
            OpenList(game);
            game.Wait(0.5f);
            TimeTrialButton button = game.All<TimeTrialButton>()[0];
            Assert.True(button.timerPanel.activeSelf);
            Assert.StartsWith("Hadiah akan diperbarui dalam ", button.textTimer.text);

            game.Do("TimeTrialButton.Refresh");
            // The first refresh costs 10, so 15 coins become 5. The reward resets and the cost
            // doubles to 20.
            Assert.Equal("10", RefreshTimeTrialPanel.Instance.refreshCostText.text);
            game.Do("RefreshTimeTrialPanel.OnClick_PayCoin");
            game.WaitForScene("SelectLevelTimeTrial");
            Assert.Equal(5, GlobalScript.Instance.coinCurrent);
            Assert.False(challenge.rewards[0].isClaimed);
            Assert.Equal(20, challenge.refreshCost);

            challenge.rewards[0].isClaimed = true;
            // With 5 coins the 20-coin refresh cannot be paid, so the shop opens and the reward
            // stays claimed.
            game.Do("TimeTrialButton.Refresh", "RefreshTimeTrialPanel.OnClick_PayCoin");
            game.Wait(0.5f);
            Assert.True(challenge.rewards[0].isClaimed);
            Assert.True(IapManager.Instance.iapPanel.activeSelf);
            game.Do("back");
            game.Wait(0.5f);

            // A skipped video warns on the refresh popup; back closes the warning and leaves the
            // popup open.
            RefreshTimeTrialPanel refresh = RefreshTimeTrialPanel.Instance;
            YouAPPiSDK.Api.YouAppi.ViewerSkips = true;
            game.Do("TimeTrialButton.Refresh", "RefreshTimeTrialPanel.OnClick_PayAds");
            game.Wait(2);
            Assert.Equal("Harap tonton sampai selesai!", refresh.videoAdsStatusText.text);
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(refresh.videoAdsWarningPanel.activeSelf);
            Assert.True(refresh.refreshPanel.activeSelf);
            Assert.True(GlobalScript.Instance.panelActive);
            YouAPPiSDK.Api.YouAppi.ViewerSkips = false;

            game.Do("TimeTrialButton.Refresh", "RefreshTimeTrialPanel.OnClick_PayAds");
            game.Wait(2);
            game.WaitForScene("SelectLevelTimeTrial");
            // A finished video refreshes the reward and saves its use in isRefreshAds and the
            // refreshTimeTrialAds pref.
            Assert.False(challenge.rewards[0].isClaimed);
            Assert.True(challenge.isRefreshAds);
            Assert.Equal(1, PlayerPrefs.GetInt("refreshTimeTrialAds"));
        }
    }

    [Fact]
    public void HelpItemsAreRestockedForCoinsOrAVideoAndAnEmptyStockRecharges()
    {
        using (GameRun game = List(30))
        {
            OpenList(game);
            TimeTrialLevelManager list = TimeTrialLevelManager.Instance;
            GlobalScript global = GlobalScript.Instance;

            game.Do("RestockHelp.ShowRestockSkip", "RestockHelp.RestockSkipB");
            // Option B costs 14 (30 to 16) and sets the skip stock to 3.
            Assert.Equal(3, global.totalHelpSkip);
            Assert.Equal(16, global.coinCurrent);
            Assert.Equal("3", list.textHelpSkip.text);

            game.Do("RestockHelp.ShowRestockSkip", "RestockHelp.RestockSkipC");
            // Option C cannot be paid with 16 coins, so the stock is unchanged and the shop opens.
            Assert.Equal(3, global.totalHelpSkip);
            game.Wait(0.5f);
            Assert.True(IapManager.Instance.iapPanel.activeSelf);
            game.Do("IapManager.ClosePanel");
            game.Wait(0.5f);

            game.Do("RestockHelp.ShowRestockExtend", "RestockHelp.RestockExtendB");
            // The extend option B costs 10 (16 to 6) and sets the extend stock to 2.
            Assert.Equal(2, global.totalHelpExtend);
            Assert.Equal(6, global.coinCurrent);

            RestockHelp restock = RestockHelp.Instance;
            game.Do("RestockHelp.ShowRestockExtend", "RestockHelp.OnClick_PayAds extend");
            game.Wait(2);
            // A finished video adds one extension, and its button stays enabled for more.
            Assert.Equal(3, global.totalHelpExtend);
            Assert.False(restock.videoAdsWarningPanel.activeSelf);
            Assert.True(restock.videoAdButtonExtend.GetComponent<Button>().interactable);
            YouAPPiSDK.Api.YouAppi.FailToFill = true;
            game.Do("RestockHelp.ShowRestockSkip", "RestockHelp.OnClick_PayAds skip");
            game.Wait(2);
            // With YouAppi reporting no fill, a video still restocks a skip, so another network
            // served it.
            Assert.Equal(4, global.totalHelpSkip);
            Assert.False(restock.videoAdsWarningPanel.activeSelf);
            Assert.True(restock.videoAdButtonSkip.GetComponent<Button>().interactable);

            // YouAppi has not refilled, so Unity Ads plays; a skipped video warns on the restock
            // popup, and back closes the warning, then the popup.
            UnityEngine.Advertisements.Advertisement.ViewerSkips = true;
            game.Do("RestockHelp.ShowRestockSkip", "RestockHelp.OnClick_PayAds skip");
            game.Wait(2);
            Assert.True(game.Logged("[Unity Ads] ad ended: Skipped"));
            Assert.Equal("Harap tonton sampai selesai!", restock.videoAdsStatusText.text);
            // The skip stock stays at 4 after the skipped video.
            Assert.Equal(4, global.totalHelpSkip);
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(restock.videoAdsWarningPanel.activeSelf);
            Assert.True(restock.restockPanel.activeSelf);
            Assert.True(global.panelActive);
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(restock.restockPanel.activeSelf);
            Assert.Equal("SelectLevelTimeTrial", game.Scene);

            global.totalHelpSkip = 0;
            // An empty stock with its recharge time 1.5 seconds ahead shows a countdown.
            list.skipNextRechargeDate = DateTime.Now.AddSeconds(1.5);
            game.Wait(0.5f);
            Assert.Equal(0, global.totalHelpSkip);
            Assert.StartsWith("00:00:0", list.textHelpSkipTimer.text);
            // The recharge is compared with the real clock, so the thread sleeps past it instead
            // of using game time. One skip is then restocked and saved as ttHelpSkip.
            System.Threading.Thread.Sleep(1600);
            game.Wait(0.1f);
            Assert.Equal(1, global.totalHelpSkip);
            Assert.Equal(1, PlayerPrefs.GetInt("ttHelpSkip"));
        }
    }

    [Fact]
    public void AChallengeOpensOnlyWhenEveryPackageUpToItsCheckpointIsComplete()
    {
        using (GameRun game = List())
        {
            // With the first two packages complete, only challenge 1 is open.
            foreach (Package p in GlobalScript.Instance.categories[0].package.Take(2)) p.progress = 100;
            OpenList(game);
            Assert.Equal(new[] { true, false, false }, game.All<TimeTrialButton>().Select(b => b.isOpen));

            GlobalScript.Instance.categories[0].package[2].progress = 100;
            game.Do("ButtonScript.GoToScene SelectLevelTimeTrial");
            game.WaitForScene("SelectLevelTimeTrial");
            // Completing the third package and reloading the list opens challenge 2, whose
            // checkpoint lies in category 0.
            Assert.Equal(new[] { true, true, false }, game.All<TimeTrialButton>().Select(b => b.isOpen));
            Assert.Equal(0, GlobalScript.Instance.timeTrialEvents[1].checkPointCategoryId);

            Transform content = TimeTrialPanel.Instance.timeTrialPanel.transform.GetChild(0);
            Vector3 rest = content.localPosition;
            game.Do("@\"Tantangan 3\" TimeTrialButton.OnClick");
            Assert.True(TimeTrialPanel.Instance.timeTrialPanel.activeSelf);
            // A locked challenge opens an info panel that names the category to complete.
            Assert.Equal("Buka dengan menyelesaikan Alam dan Budaya", TimeTrialPanel.Instance.infoText.text);

            // Back during the slide-in keeps the resting place for the next opening.
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(TimeTrialPanel.Instance.timeTrialPanel.activeSelf);
            Assert.Equal(rest, content.localPosition);
        }
    }

    static void PlayRound(GameRun game, int answers)
    {
        // Plays challenge 1: uses `answers` paid skips, waits out the timer, declines the
        // extension and waits for the results.
        game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
        game.WaitForScene("Time Trial");
        TimeTrialManager round = TimeTrialManager.Instance;
        for (int n = 0; n < answers; n++)
        {
            game.Do("TimeTrialManager.OnClick_PayHelp skip");
            game.Wait(1);
        }
        game.Wait(round.timerCounter + 0.5f);
        game.Do("TimeTrialManager.DeclineExtend");
        game.Wait(3);
    }

    [Fact]
    public void ACheckpointPaysOnceADayWithTheWornHatsBonus()
    {
        object prefs = TimeTrialTests.FirstPackageDone(100);
        JObject withHat = JObject.FromObject(prefs);
        // Wears owned hat 1, which raises the first reward from 5 to 7 points.
        withHat["hatId"] = 1;
        withHat["hat"] = "costume-topi/topi0002";
        withHat["hatIdOwned1"] = 1;
        using (GameRun game = List(100, withHat))
        {
            OpenList(game);
            Assert.Equal("7", game.All<TimeTrialButton>()[0].rewardPointTexts[0].text);

            // The day of the first play, stored on a device set to German, is read back after a
            // switch to Indonesian.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                PlayRound(game, 2);
                // Two skips cost 16 in total and the hat-boosted reward pays 7, giving 100 - 16 +
                // 7. The hat effect counts 2 for today.
                Assert.Equal(100 - 16 + 7, GlobalScript.Instance.coinCurrent);
                Assert.Equal(2, WardrobeManager.Instance.hats[1].effects[0].totalToday);

                game.Do("TimeTrialManager.OnClick_Back");
                game.WaitForScene("SelectLevelTimeTrial");
                // The second round on the same day is played under a different culture.
                CultureInfo.CurrentCulture = new CultureInfo("id-ID");
                PlayRound(game, 2);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The second round costs another 16 but pays no reward, since the reward already paid
            // today.
            Assert.Equal(100 - 32 + 7, GlobalScript.Instance.coinCurrent);
            Assert.Equal("COBA LAGI!", TimeTrialManager.Instance.headerText.text);

            // Moving the last claim to yesterday and saving makes the next start reset the claimed
            // reward.
            GlobalScript.Instance.timeTrialEvents[0].lastRewardClaimDate = DateTime.Now.AddDays(-1);
            TimeTrialManager.Instance.SavePlayerPrefs();
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Assert.False(GlobalScript.Instance.timeTrialEvents[0].rewards[0].isClaimed);
            }
        }
    }

    [Fact]
    public void AHatBoughtOnTheListIsWornByItsPanelsCharacters()
    {
        JObject prefs = JObject.FromObject(TimeTrialTests.FirstPackageDone());
        // ttSirup = 3 supplies the syrup the hat purchase is paid with.
        prefs["ttSirup"] = 3;
        using (GameRun game = List(100, prefs))
        {
            OpenList(game);
            game.Do("WardrobeManager.ShowPanel", "WardrobeManager.SetTab 1", "WardrobeManager.ChangeHat 1", "WardrobeManager.BuyHatSirup");
            game.Wait(0.1f);
            // The bought hat shows on the Rate panel character and the Reward panel character
            // alike.
            Assert.Equal("skin kemeja_putih [costume-topi=costume-topi/topi0002]", RatePanel.Instance.solmeLioSpineAnimation.skeleton.ToString());
            Assert.Equal("skin kemeja_putih [costume-topi=costume-topi/topi0002]", RewardPanel.Instance.solmeLioSpineAnimation.skeleton.ToString());
        }
    }

    [Fact]
    public void TheTimerOffersOneExtensionAndTheExtendItemRechargesAtMidnight()
    {
        using (GameRun game = List(5))
        {
            OpenList(game);
            game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
            game.WaitForScene("Time Trial");
            TimeTrialManager round = TimeTrialManager.Instance;
            game.Wait(30);
            // The round timer reads about 30 after 30 seconds.
            Assert.InRange(round.timerCounter, 29, 31);

            game.Do("TimeTrialManager.HelpExtend");
            // An extension adds 10 seconds, and the next extend recharge is saved as the coming
            // midnight in sortable format.
            Assert.InRange(round.timerCounter, 39, 41);
            Assert.Equal(DateTime.Now.AddDays(1).Date.ToString("s"), PlayerPrefs.GetString("ttHelpExtendLastRecharge"));
            game.Wait(41);
            // After 41 seconds the round ends with no second offer.
            Assert.False(round.extendOfferPanelA.activeSelf);
            Assert.True(round.completePanel.activeSelf);
        }

        using (GameRun game = List(5))
        {
            OpenList(game);
            game.Do("@\"Tantangan 1\" TimeTrialButton.OnClick");
            game.WaitForScene("Time Trial");
            game.Wait(61);
            // The offer shows once the timer runs out.
            Assert.True(TimeTrialManager.Instance.extendOfferPanelA.activeSelf);
            game.Do("TimeTrialManager.HelpExtendViaCoin");
            // With 5 coins, extending by coins opens the shop and does not extend.
            Assert.True(IapManager.Instance.iapPanel.activeSelf);
            Assert.False(TimeTrialManager.Instance.alreadyExtend);

            game.Do("IapManager.ClosePanel", "TimeTrialManager.OnClick_PayAds");
            Assert.Equal("Memuat iklan", TimeTrialManager.Instance.videoAdsStatusText.text);
            game.Wait(2);
            // A finished video grants the extension and closes the warning.
            Assert.True(TimeTrialManager.Instance.alreadyExtend);
            Assert.False(TimeTrialManager.Instance.videoAdsWarningPanel.activeSelf);
        }
    }
}
