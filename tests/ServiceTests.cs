/*
 * Checks the services around play. Interstitials are counted from the run's log while the
 * correct-answer counter, free passes and the ad-free flag change. Focus loss, focus return and
 * restart check which clocks and counters go to PlayerPrefs, and which local notifications get
 * scheduled or cancelled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void InterstitialsShowAfterTheThirdAndFifthAnswerUnlessFreeOnesRemainOrTheGameIsAdFree()
    {
        using (GameRun game = Play.Sarapan())
        {
            GlobalScript global = GlobalScript.Instance;
            // Counts how often the log reports the YouAppi interstitial being shown.
            System.Func<int> shown = () => game.Log.Count(l => l.Contains("[YouAppi] showing wib_interstitial_ad"));

            // At 2, one more correct answer makes 3 and shows the first interstitial.
            global.totalCorrectQuestion = 2;
            Play.Answer(game);
            Assert.Equal(1, shown());
            Assert.Equal(3, global.totalCorrectQuestion);

            global.totalCorrectQuestion = 4;
            // At 4, with a free pass left, the fifth answer uses up the pass instead of showing an
            // ad, and the counter resets to 0.
            global.freeInterstitial = 1;
            Play.Answer(game);
            Assert.Equal(1, shown());
            Assert.Equal(0, global.freeInterstitial);
            Assert.Equal(0, global.totalCorrectQuestion);

            global.totalCorrectQuestion = 2;
            // With adFree set, reaching 3 correct answers shows no interstitial.
            global.adFree = true;
            Play.Answer(game);
            Assert.Equal(1, shown());
        }
    }

    [Fact]
    public void LosingFocusAndQuittingSaveTheClocksAndScheduleTheReminders()
    {
        using (GameRun game = Play.Home())
        {
            // Startup must have initialized the ad SDKs and sent the first progress event.
            Assert.True(game.Logged("[Unity Ads] initialize"));
            Assert.True(game.Logged("[AdMob] banner shown"));
            Assert.True(game.Logged("analytics: Progress / Total Soal Terjawab / 0000"));
            GlobalScript.Instance.freeInterstitial = 4;

            // "focus false" simulates the app losing focus. It saves play time, free passes, the
            // recharge clock and the last play date, and schedules reminders 1 and 3.
            game.Do("focus false");
            float saved = PlayerPrefs.GetFloat("lastRechargeTimer");
            Assert.Equal(GlobalScript.Instance.lifeTime, PlayerPrefs.GetFloat("lifeTime"));
            Assert.Equal(4, PlayerPrefs.GetInt("freeInterstitial"));
            Assert.True(PlayerPrefs.HasKey("lastPlayDate"));
            Assert.True(LocalNotification.Pending.ContainsKey(1));
            Assert.True(LocalNotification.Pending.ContainsKey(3));

            game.Wait(10);
            game.Do("focus true");
            // Getting focus back cancels reminder 3. The recharge timer is restored from the saved
            // value, less at most the two seconds counted since.
            Assert.False(LocalNotification.Pending.ContainsKey(3));
            Assert.InRange(GlobalScript.Instance.rechargeTimer, saved - 2, saved);

            game.Wait(2);
            float lifeTime = GlobalScript.Instance.lifeTime;
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Assert.InRange(GlobalScript.Instance.lifeTime, lifeTime, lifeTime + 10);
                // After a restart, play time has not gone back, and the recharge timer has run
                // down by no more than 20 seconds from the saved value.
                Assert.InRange(GlobalScript.Instance.rechargeTimer, saved - 20, saved);
                Assert.Equal(4, GlobalScript.Instance.freeInterstitial);
            }
        }
    }
}
