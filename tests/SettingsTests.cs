/*
 * Covers the settings panel and the other Home utilities: statistics and sound toggles, social
 * links, debug prefs, the shop, the rate prompt and exit, mail and scene links, the promo banner
 * carousel and the play-time tracker. Toggles and input fields are set through "@name Type.member
 * value" commands, followed by the handler the UI would call. Logged lines show the URL opens and
 * analytics events.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{

    [Fact]
    public void SettingsShowTheStatisticsSwitchTheSoundKeepItAndCloseOnBack()
    {
        // totalQuestionSolved = 12 drives the statistics. The next rank is at 50 solved questions,
        // so the message asks for 50 - 12 = 38 more.
        using (GameRun game = Play.Home(new { firstPlay = 1, totalQuestionSolved = 12 }))
        {
            SettingManager settings = SettingManager.Instance;
            Transform content = settings.settingPanel.transform.GetChild(0);
            Vector3 rest = content.localPosition;
            game.Do("SettingManager.ShowPanel");
            Assert.Equal("12 soal", settings.textSoalTerjawab.text);
            Assert.Equal("Pelajar", settings.achievementText.text);
            Assert.Equal("Jawab 38 soal lagi supaya makin pintar!", settings.achievementNext.text);
            // Background music starts off by default.
            Assert.False(settings.bgmToggle.isOn);

            // Sets the toggle's value and then calls its handler, the same order the UI uses.
            game.Do("@bgmToggle Toggle.set_isOn true", "SettingManager.OnToggle_Bgm");
            Assert.Equal(1, SoundEffectsHelper.Instance.bgmVol);
            Assert.True(Utility.SoundManager.Instance.GetComponent<AudioSource>().isPlaying);
            int plays = game.Log.Count(l => l.StartsWith("audio: play"));
            game.Do("@bgmToggle Toggle.set_isOn false", "SettingManager.OnToggle_Bgm", "@bgmToggle Toggle.set_isOn true", "SettingManager.OnToggle_Bgm");
            Assert.True(Utility.SoundManager.Instance.GetComponent<AudioSource>().isPlaying);
            // Switching the music off and on while it is playing does not log another play, so the
            // track is not restarted.
            Assert.Equal(plays, game.Log.Count(l => l.StartsWith("audio: play")));
            game.Do("@sfxToggle Toggle.set_isOn true", "SettingManager.OnToggle_Sfx");
            Assert.Equal(1, SoundEffectsHelper.Instance.sfxVol);

            // A second back during the slide-out keeps the resting place for the next opening.
            game.Wait(0.5f);
            game.Do("back");
            game.Wait(0.05f);
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(settings.settingPanel.activeSelf);
            Assert.Equal(rest, content.localPosition);

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                // Both sound toggles are still on after a restart, so they are saved.
                Assert.True(SettingManager.Instance.bgmToggle.isOn);
                Assert.True(SettingManager.Instance.sfxToggle.isOn);
            }
        }
    }

    [Fact]
    public void ALinkPaysItsCoinsOnceAndOpensItsAddress()
    {
        using (GameRun game = Play.Home())
        {
            // Opening the same link twice pays only once, while a different link pays its own 5
            // coins: 20 + 5 + 5.
            game.Do("SettingManager.ShowPanel", "SettingManager.OpenLink fb", "SettingManager.OpenLink fb", "SettingManager.OpenLink ig");
            Assert.Equal(20 + 5 + 5, GlobalScript.Instance.coinCurrent);
            // The address still opens on every click.
            Assert.Equal(2, game.Log.Count(l => l == "OpenURL: https://www.facebook.com/examplebroadcaster/"));
            // A paid link switches its icon to the used sprite.
            Assert.Equal(SettingManager.Instance.fbOff, SettingManager.Instance.fb.sprite);
        }
    }

    [Fact]
    public void DebugSettingsResetThePrefsToTheTypedValuesAndAnEmptyFieldStopsThem()
    {
        using (GameRun game = Play.Home())
        {
            game.Do("SettingDebugManager.ShowPanel");
            // Fills every debug field, then applies them. coinInit resets the current balance to
            // 100, and giftOpenEdition is stored as the giftPackage pref.
            game.Do("@coinInit InputField.set_text 100", "@coinReveal InputField.set_text 2", "@coinSolve InputField.set_text 40",
                    "@coinCorrect InputField.set_text 3", "@coinComplete InputField.set_text 10", "@giftComplete InputField.set_text 1",
                    "@giftOpenEdition InputField.set_text 4", "SettingDebugManager.SetPref");
            Assert.Equal(100, GlobalScript.Instance.coinCurrent);
            Assert.Equal(40, GlobalScript.Instance.coinSolve);
            Assert.Equal(4, PlayerPrefs.GetInt("giftPackage"));
            game.Wait(0.5f);

            // Lets the run go on past a logged exception. An empty coinInit field fails to parse,
            // stops the update and leaves the scene as it was.
            game.ExceptionExpected = true;
            game.Do("SettingDebugManager.ShowPanel", "@coinInit InputField.set_text \"\"", "SettingDebugManager.SetPref");
            Assert.True(game.Logged("FormatException"));
            Assert.Equal("Home", game.Scene);
        }
    }

    [Fact]
    public void TheShopAnswersUnpaidAndOnlyAPaidPurchaseGrantsItsPack()
    {
        using (GameRun game = Play.Home())
        {
            IapManager shop = IapManager.Instance;
            game.Do("IapManager.ShowPanel");
            // Shop state for a new player: first-purchase ribbon hidden, first coin text shown,
            // the promo still on offer and ad removal available.
            Assert.False(shop.firstBuyRibbon.activeSelf);
            Assert.True(shop.lontongTexts[0].activeSelf);
            Assert.Equal("SPESIAL", shop.promoText.text);
            Assert.True(shop.removeAdsItem.interactable);

            game.Do("@lontong60 IAPButton.PurchaseProduct", "@removeads IAPButton.PurchaseProduct");
            // By default the store declines every purchase, so neither pack grants anything.
            Assert.Equal(20, GlobalScript.Instance.coinCurrent);
            Assert.False(GlobalScript.Instance.adFree);
            Assert.True(game.Logged("purchase failed: lontong60 PaymentDeclined"));

            // ApproveNextPurchase approves a single purchase, so it is called again before each
            // paid buy.
            IAPButton.IAPButtonStoreManager.Instance.ApproveNextPurchase();
            game.Do("@lontong60 IAPButton.PurchaseProduct");
            // The 60-coin pack takes 20 to 80 and also grants 10 free interstitial passes.
            Assert.Equal(80, GlobalScript.Instance.coinCurrent);
            Assert.Equal(10, GlobalScript.Instance.freeInterstitial);
            Assert.True(game.Logged("analytics: IAP / Item IAP Terjual / lontong60"));

            IAPButton.IAPButtonStoreManager.Instance.ApproveNextPurchase();
            game.Do("@removeads IAPButton.PurchaseProduct");
            Assert.True(GlobalScript.Instance.adFree);
            // Ad removal sets adFree and the noad pref, hides the bottom ad, disables its own shop
            // item and destroys the banner.
            Assert.Equal(1, PlayerPrefs.GetInt("noad"));
            Assert.False(shop.bottomAd.activeSelf);
            Assert.False(shop.removeAdsItem.interactable);
            Assert.True(game.Logged("[AdMob] banner (Bottom) destroyed"));

            IAPButton.IAPButtonStoreManager.Instance.ApproveNextPurchase();
            game.Do("@lontongx2.v2 IAPButton.PurchaseProduct");
            // The promo pack marks promoIAP, and its label changes to the bought text.
            Assert.Equal("TERBELI", shop.promoText.text);
            Assert.Equal(1, PlayerPrefs.GetInt("promoIAP"));

            game.Do("back");
            game.Wait(0.5f);
            Assert.False(shop.iapPanel.activeSelf);
        }
    }

    [Fact]
    public void RateStopsThePromptForGoodAndBackOnHomeOffersToExit()
    {
        using (GameRun game = Play.Home())
        {
            game.Do("RatePanel.ShowPanel", "RatePanel.RateUs");
            // RateUs opens the store page and sets showRate, so the prompt is not offered again.
            Assert.True(game.Logged("OpenURL: market://details?id=com.example.quizgame"));
            Assert.Equal(1, PlayerPrefs.GetInt("showRate"));
            game.Wait(0.5f);
            Assert.False(RatePanel.Instance.ratePanel.activeSelf);

            game.Do("back");
            game.Wait(1);
            // Back on Home with no panel open offers the exit panel, and a second back closes it
            // again.
            Assert.True(ExitPanel.Instance.exitPanel.activeSelf);
            game.Do("back");
            game.Wait(0.5f);
            Assert.False(ExitPanel.Instance.exitPanel.activeSelf);
            game.Do("back", "ExitPanel.ExitApp");
            // ExitApp quits, and the prefs file has been written by then.
            Assert.True(Host.quitDone);
            Assert.True(System.IO.File.Exists(PlayerPrefs.FilePath));
        }
    }

    [Fact]
    public void LinksOpenTheirAddressMailCarriesTheDeviceAndScenesLoadByName()
    {
        using (GameRun game = Play.Home())
        {
            game.Do("ButtonScript.SendEmail help@studio.example");
            string mail = game.Log.Last(l => l.StartsWith("OpenURL: mailto:"));
            // The mail link carries a URL-escaped subject and a body built from the device
            // details, with the cc address at the end.
            Assert.StartsWith("OpenURL: mailto:help@studio.example?subject=WIB%3A%20TTS%20SolmeLio&body=", mail);
            Assert.Contains("Model%3A%20Stand-in%20device", mail);
            Assert.EndsWith("&cc=feedback@studio.example", mail);

            game.Do("ButtonScript.GoToLink https://example.com/tts");
            Assert.True(game.Logged("OpenURL: https://example.com/tts"));
            game.Do("ButtonScript.GoToScene SelectLevelTimeTrial");
            // GoToScene loads the scene named in its argument.
            Assert.Equal("SelectLevelTimeTrial", game.Scene);
        }
    }

    [Fact]
    public void ThePromoBannerPagesOnEveryFiveSecondsLogsEachImpressionOnceAndHoldsWhileDragged()
    {
        using (GameRun game = Play.Home())
        {
            PromoBannerManager promo = game.Get<PromoBannerManager>();
            UnityEngine.UI.Extensions.HorizontalScrollSnap snap = promo.hsn;
            // Two banners, with one pagination dot each.
            Assert.Equal(new[] { "Banner1", "Banner2" }, snap.ChildObjects.Select(p => p.name));
            Assert.Equal(2, snap.Pagination.transform.childCount);
            // Counts the impression events logged for one banner id.
            System.Func<string, int> impressions = id => game.Log.Count(l => l == "analytics: Home Banner / Home Banner / Impression + " + id + " / 0");
            game.Wait(1.1f);
            // The first banner's impression is logged about a second after Home opens.
            Assert.Equal(1, impressions("1"));

            game.Wait(3.9f);
            // After five seconds the carousel pages on to the second banner.
            Assert.Equal(1, snap.CurrentPage);
            game.Wait(1.2f);
            Assert.Equal(1, impressions("2"));
            game.Wait(4);
            Assert.Equal(0, snap.CurrentPage);
            // After five more seconds it wraps back to page 0, but banner 2's impression is still
            // logged just once.
            Assert.Equal(1, impressions("2"));

            game.Do("PromoBannerManager.OnBeginDrag");
            game.Wait(7);
            // While a drag is held, seven seconds pass without any paging.
            Assert.Equal(0, snap.CurrentPage);
            game.Do("PromoBannerManager.OnEndDrag");
            game.Wait(5.1f);
            // After the drag ends, paging resumes five seconds later.
            Assert.Equal(1, snap.CurrentPage);

            game.Do("PromoBannerManager.OnClick_Banner https://example.com/promo");
            Assert.True(game.Logged("OpenURL: https://example.com/promo"));
            // A click opens the banner's address and logs the click with the 1-based number of the
            // current page.
            Assert.True(game.Logged("analytics: Home Banner / Home Banner / Click + 2"));
        }
    }

    [Fact]
    public void PlayTimeGrowsWhileTheGameRunsAndIsKeptAcrossStarts()
    {
        using (GameRun game = Play.Home())
        {
            float start = GlobalScript.Instance.lifeTime;
            game.Wait(30);
            // Play time follows the 30 seconds of game time within a tenth of a second.
            Assert.InRange(GlobalScript.Instance.lifeTime - start, 29.9f, 30.1f);
            float played = GlobalScript.Instance.lifeTime;

            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                Assert.InRange(GlobalScript.Instance.lifeTime, played, played + 10);
                // After a restart both GlobalScript and TimeTracker carry on from the saved play
                // time, give or take the startup.
                Assert.InRange(later.Get<TimeTracker>().lifeTime, played, played + 10);
            }
        }
    }
}
