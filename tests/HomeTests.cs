/*
 * Covers the Home scene: the package list and its gift locks, the gate on the time trial, the coin
 * counter, gift points, the recharge gift, the floating bonus coin, the rewarded video and the
 * one-time beta reward. Each test starts from Play.Home and reads state through game.All, game.Get
 * and the GlobalScript singleton. Restart brings up a new run from the saved prefs, to show which
 * changes persist.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HomeTests
{

    /// <summary>
    /// Marks every question in the first package solved and sets its progress to 100, directly in
    /// memory. The Home scene has to be reloaded before its buttons show the change.
    /// </summary>
    static void CompleteFirstPackage()
    {
        Package first = GlobalScript.Instance.categories[0].package[0];
        foreach (Crossword cw in first.crossword)
            foreach (Question q in cw.question) q.isSolved = true;
        first.progress = 100;
    }

    [Fact]
    public void ThePackageListShowsTitlesLocksAndGiftCostsAndTheTimeTrialOpensWithTheFirstPackage()
    {
        using (GameRun game = Play.Home())
        {
            PackageButton[] buttons = game.All<PackageButton>();
            // Six buttons in two groups of three, each group titled 0, 1 and 2. The first group is
            // open, and the second is locked behind gifts.
            Assert.Equal(new[] { "0", "1", "2", "0", "1", "2" }, buttons.Select(b => b.textTitle.text));
            Assert.Equal(new[] { true, true, true, false, false, false }, buttons.Select(b => b.isOpen));
            Assert.True(buttons[2].playIcon.activeSelf);
            // Gift costs of the locked group, in list order: 5, 10 and 15.
            Assert.Equal(new[] { "5", "10", "15" }, buttons.Skip(3).Select(b => b.textGift.text));
            Assert.Equal("gift grey", buttons[3].lockIcon.GetComponent<Image>().sprite.name);

            game.Do("CategoryManager.OpenTimeTrial");
            // The time trial stays locked until the first package is complete.
            Assert.Equal("Buka dengan menyelesaikan Pengetahuan Umum 1", TimeTrialPanel.Instance.infoText.text);
            game.Do("back");
            game.Wait(0.5f);

            CompleteFirstPackage();
            game.Do("ButtonScript.GoToScene Home");
            game.WaitForScene("Home");
            // Reloading Home after the package is complete shows the challenge-unlocked notice and
            // the package's solved icon.
            Assert.True(ChallengeNotifPanel.Instance.notifPanel.activeSelf);
            Assert.Equal("Tantangan 1 kini terbuka!", ChallengeNotifPanel.Instance.notifText.text);
            // game.Show() serves as the failure message, so a failing assert reports the scene
            // state.
            Assert.True(game.All<PackageButton>()[0].solvedIcon.activeSelf, game.Show());
            game.Do("ChallengeNotifPanel.ClosePanel");
            game.Wait(0.5f);

            game.Do("ButtonScript.GoToScene Home");
            game.WaitForScene("Home");
            // On the next load the notice does not come back, so it is shown only once.
            Assert.False(ChallengeNotifPanel.Instance.notifPanel.activeSelf);
            game.Do("CategoryManager.OpenTimeTrial");
            // Now that the gate is met, OpenTimeTrial loads the challenge list scene.
            game.WaitForScene("SelectLevelTimeTrial");
        }
    }

    [Fact]
    public void APackageOpensWithEnoughGiftsStaysLockedWithTooFewAndStaysOpenAfterARestart()
    {
        using (GameRun game = Play.Home())
        {
            // Targets the package button whose gift cost reads 5, which is index 3 in the list.
            game.Do("@\"5\" PackageButton.OnClick");
            Assert.True(PackagePanel.Instance.packagePanel.activeSelf);
            Assert.Equal("5", PackagePanel.Instance.giftText.text);
            // The player starts with 1 gift, fewer than the 5 needed, so the package stays locked.
            game.Do("PackagePanel.OnClick_GiftOpen");
            Assert.False(PackagePanel.Instance.packageButton.isOpen);

            // SetGift(5) meets the cost exactly, and the open succeeds and closes the panel.
            GlobalScript.Instance.SetGift(5);
            game.Do("PackagePanel.OnClick_GiftOpen");
            game.Wait(0.5f);
            Assert.True(PackagePanel.Instance.packageButton.isOpen);
            Assert.False(PackagePanel.Instance.packagePanel.activeSelf);

            // Index 4 is the 10-gift package. An unlockTime three days ahead makes its panel show
            // a countdown in place of the gift offer.
            PackageButton timed = game.All<PackageButton>()[4];
            timed.unlockTime = System.DateTime.Now.Date.AddDays(3);
            game.Do("@\"10\" PackageButton.OnClick");
            Assert.Equal("Terbuka dalam 3 hari lagi", PackagePanelTimer.Instance.infoText.text);

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                // After a restart, the package opened with gifts is still open, both in the list
                // and as categories[1].package[0].
                Assert.True(later.All<PackageButton>()[3].isOpen);
                Assert.True(GlobalScript.Instance.categories[1].package[0].isOpen);
            }
        }
    }

    [Fact]
    public void TheCoinCounterFollowsTheBalanceAndGiftsFollowSolvedCrosswords()
    {
        using (GameRun game = Play.Home())
        {
            CoinScript counter = game.Get<CoinScript>();
            // The default starting balance is 20 coins.
            Assert.Equal("20", counter.coinText.text);
            GlobalScript.Instance.AddCoin(7);
            // The counter text catches up with the balance within a tenth of a second.
            game.Wait(0.1f);
            Assert.Equal("27", counter.coinText.text);

            Assert.Equal(1, GlobalScript.Instance.giftCurrent);
            // Solving every question of the first package's second crossword, then calling
            // CheckGiftPoint, adds one gift and counts one completed crossword for analytics.
            foreach (Question q in GlobalScript.Instance.categories[0].package[0].crossword[1].question) q.isSolved = true;
            GlobalScript.Instance.CheckGiftPoint();
            Assert.Equal(2, GlobalScript.Instance.giftCurrent);
            Assert.Equal(1, AnalyticsManager.Instance.totalCrosswordCompleted);
        }
    }

    [Fact]
    public void TheRechargeGiftPaysOnlyAtZeroAndRestartsItsTimer()
    {
        using (GameRun game = Play.Home())
        {
            RechargePanel recharge = game.Get<RechargePanel>();
            game.Do("RechargePanel.ShowPanel");
            game.Wait(0.1f);
            Assert.Equal("MASIH SABAR...", recharge.claimButtonText.text);
            // The recharge timer runs 21600 seconds (six hours), so just after start it reads
            // 05:59:xx.
            Assert.StartsWith("05:59:", recharge.timerText.text);

            int coins = GlobalScript.Instance.coinCurrent;
            // Claiming before the timer reaches zero pays nothing.
            game.Do("RechargePanel.OnClick_Claim");
            Assert.Equal(coins, GlobalScript.Instance.coinCurrent);

            // Each remaining time maps to its own button label, and the label is refreshed within
            // 0.05 seconds of the change.
            foreach ((float timer, string label) in new[] { (10000f, "MULAI KESEL..."), (7000f, "MULAI EMOSI..."), (800f, "EMOSI BANGET"), (0f, "MINTA LONTONG!") })
            {
                GlobalScript.Instance.rechargeTimer = timer;
                game.Wait(0.05f);
                Assert.Equal(label, recharge.claimButtonText.text);
            }

            game.Do("RechargePanel.OnClick_Claim");
            // A claim at zero pays 3 coins and sets the timer back to the full 21600 seconds.
            Assert.Equal(coins + 3, GlobalScript.Instance.coinCurrent);
            Assert.Equal(21600, GlobalScript.Instance.rechargeTimer, 0);
            game.Wait(0.5f);
            Assert.False(recharge.rechargePanel.activeSelf);
        }
    }

    [Fact]
    public void TheFloatingCoinAppearsAtEachPlayTimeCheckpointWithNoPanelOpen()
    {
        using (GameRun game = Play.Home())
        {
            GlobalScript global = GlobalScript.Instance;
            BonusCoinScript bonus = game.Get<BonusCoinScript>();
            // One second before the 180-second checkpoint. With panelActive set, the coin must not
            // appear when the checkpoint passes.
            global.bonusCoinTimer = 179;
            global.panelActive = true;
            game.Wait(2);
            Assert.False(bonus.lontongCoin.activeSelf);

            global.panelActive = false;
            game.Wait(2);
            // Once no panel is open the coin appears, and the next checkpoint moves on to 480.
            Assert.True(bonus.lontongCoin.activeSelf);
            Assert.Equal(480, global.bonusCoinCheckPoint);
            int coins = global.coinCurrent;
            // Two clicks pay only one coin, and the coin hides afterwards.
            game.Do("BonusCoinScript.OnClick_Coin", "BonusCoinScript.OnClick_Coin");
            game.Wait(1.5f);
            Assert.Equal(coins + 1, global.coinCurrent);
            Assert.False(bonus.lontongCoin.activeSelf);

            global.bonusCoinTimer = 479;
            game.Wait(2);
            // The checkpoints step 180, 480, 900.
            Assert.Equal(900, global.bonusCoinCheckPoint);
            global.bonusCoinTimer = 899;
            game.Wait(2);
            // After 900 the cycle starts again at 180, and the play timer is reset to near zero.
            Assert.Equal(180, global.bonusCoinCheckPoint);
            Assert.InRange(global.bonusCoinTimer, 0, 2);
        }
    }

    [Fact]
    public void AFinishedVideoPaysItsCoinsWhenTheInfoClosesAndASkippedOnePaysNothing()
    {
        using (GameRun game = Play.Home())
        {
            VideoAdsScript video = VideoAdsScript.Instance;
            int coins = GlobalScript.Instance.coinCurrent;
            // The rewarded video on Home shows a reward info panel when it finishes.
            game.Do("VideoAdsScript.OnClick_RewardedVideoAds");
            Assert.Equal("Memuat iklan", video.videoAdsStatusText.text);
            game.Wait(2);
            Assert.True(video.rewardInfoPanel.activeSelf);
            // Nothing is paid until the info panel is closed.
            Assert.Equal(coins, GlobalScript.Instance.coinCurrent);
            game.Do("VideoAdsScript.CloseAdsWarningPanel");
            game.Wait(0.5f);
            // Closing the info panel pays the 50-coin reward.
            Assert.Equal(coins + 50, GlobalScript.Instance.coinCurrent);

            YouAPPiSDK.Api.YouAppi.ViewerSkips = true;
            game.Wait(1);
            game.Do("VideoAdsScript.OnClick_RewardedVideoAds");
            game.Wait(2);
            Assert.Equal("Harap tonton sampai selesai!", video.videoAdsStatusText.text);
            game.Do("VideoAdsScript.CloseAdsWarningPanel");
            game.Wait(0.5f);
            // A skipped video shows a warning, and closing it pays nothing, so the balance stays
            // at the first reward.
            Assert.Equal(coins + 50, GlobalScript.Instance.coinCurrent);
        }
    }

    [Fact]
    public void AnOlderInstallWithoutTheBetaFlagGetsTheBetaRewardOnce()
    {
        // The bundled crossword data is saved as cwData without any beta flag, which makes the run
        // look like an older install with 20 coins.
        string saved = File.ReadAllText(Path.Combine(Resources.Root, "crosswords/categoryAllNew.json"));
        using (GameRun game = Play.Home(new { firstPlay = 1, lp = 20, cwData = saved }))
        {
            Assert.True(GlobalScript.Instance.isBeta);
            Assert.True(RewardPanel.Instance.rewardPanel[0].activeSelf);
            game.Do("RewardPanel.OnClick_Claim");
            // Claiming the beta reward takes 20 coins to 50.
            Assert.Equal(50, GlobalScript.Instance.coinCurrent);
            game.Wait(0.5f);
            Assert.False(RewardPanel.Instance.rewardPanel[0].activeSelf);

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                // After a restart the reward panel stays closed and the balance is kept, so the
                // reward is paid only once.
                Assert.False(RewardPanel.Instance.rewardPanel[0].activeSelf);
                Assert.Equal(50, GlobalScript.Instance.coinCurrent);
            }
        }
    }
}
