/*
 * Exercises WardrobeManager through scripted button calls and reads what the character wears from
 * the Spine skeleton's string form, which names the skin and the costume-topi attachment. Outfits
 * are bought with coins or an in-app product. Hats are bought with syrup and can require another
 * hat first. Purchases and the current choice are stored in PlayerPrefs, so they must survive a
 * restart and appear on every panel that shows the character. The second test seeds a saved
 * hatCollections JSON and checks how it merges into the hat definitions.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WardrobeTests
{
    /// <summary>
    /// The skeleton's ToString text lets assertions compare exact skin and attachment names.
    /// </summary>
    static string Worn(SkeletonAnimation character)
    {
        return character.skeleton.ToString();
    }

    [Fact]
    public void OutfitsAndHatsArePreviewedBoughtWornAndKeptAfterARestart()
    {
        // The run starts with lp 100 and ttSirup 10. Buying the 50-coin outfit below leaves 50
        // coins, and the 3-syrup hat leaves 7.
        using (GameRun game = Play.Home(new { firstPlay = 1, lp = 100, ttSirup = 10 }))
        {
            WardrobeManager wardrobe = WardrobeManager.Instance;
            game.Do("WardrobeManager.ShowPanel");
            game.Wait(0.5f);
            // The panel opens on the outfit tab: skin kemeja_putih with hat topi0001, the outfit
            // buttons and use button shown, and the hat controls hidden.
            Assert.Equal("skin kemeja_putih [costume-topi=costume-topi/topi0001]", Worn(wardrobe.solmeLioSpineAnimation));
            Assert.True(wardrobe.wardrobeButtons[2].activeInHierarchy && wardrobe.useBtn.gameObject.activeInHierarchy);
            Assert.False(wardrobe.hatButtons[2].activeInHierarchy || wardrobe.useHatBtn.gameObject.activeInHierarchy);

            // ChangeWardrobe only previews: the skin, the name, the price of 50 and the lock
            // change, but nothing is bought.
            game.Do("WardrobeManager.ChangeWardrobe 1");
            Assert.Equal("skin jas_hitam [costume-topi=costume-topi/topi0001]", Worn(wardrobe.solmeLioSpineAnimation));
            Assert.Equal("Jas Hitam", wardrobe.wardrobeNameText.text);
            Assert.Equal("50", wardrobe.buyCoinBtn.GetComponentInChildren<Text>().text);
            Assert.True(wardrobe.wardrobeButtons[1].transform.Find("lock").gameObject.activeSelf);

            // Buying takes the price, marks the outfit owned, stores its id under the wardrobe
            // key, relabels the use button and removes the lock.
            game.Do("WardrobeManager.BuyWardrobeCoin");
            Assert.Equal(50, GlobalScript.Instance.coinCurrent);
            Assert.True(wardrobe.wardrobes[1].isOwned);
            Assert.Equal(1, PlayerPrefs.GetInt("wardrobe"));
            Assert.Equal("Dipakai", wardrobe.useBtn.GetComponentInChildren<Text>().text);
            Assert.False(wardrobe.wardrobeButtons[1].transform.Find("lock").gameObject.activeSelf);

            // With only 50 coins left, buying outfit 2 opens the coin warning and leaves ownership
            // and coins untouched.
            game.Do("WardrobeManager.ChangeWardrobe 2", "WardrobeManager.BuyWardrobeCoin");
            Assert.True(CoinWarningPanel.Instance.warningPanel.activeSelf);
            Assert.False(wardrobe.wardrobes[2].isOwned);
            Assert.Equal(50, GlobalScript.Instance.coinCurrent);
            // A second back during the warning's slide-out keeps its resting place and alpha.
            game.Wait(0.5f);
            // The first child's position is sampled after the half-second slide-in, as the resting
            // place to compare against once both backs finish.
            Transform warning = CoinWarningPanel.Instance.warningPanel.transform;
            Vector3 rest = warning.GetChild(0).localPosition;
            game.Do("back");
            game.Wait(0.05f);
            game.Do("back");
            game.Wait(0.5f);
            Assert.Equal(rest, warning.GetChild(0).localPosition);
            Assert.Equal(0.8f, warning.GetComponent<Image>().color.a);
            Assert.True(wardrobe.wardrobePanel.activeSelf);
            // The unpaid in-app purchase is only logged, and switching back to outfit 1 restores
            // the owned preview.
            game.Do("@buyIapBtn IAPButton.PurchaseProduct", "WardrobeManager.ChangeWardrobe 1");
            Assert.True(game.Logged("purchase unpaid: wardrobe.special"));
            game.Wait(0.5f);

            // The hat tab hides the outfit controls. Hat 2 stays unbuyable until hat 1 is owned,
            // so its syrup button is disabled and the condition text shows.
            game.Do("WardrobeManager.SetTab 1", "WardrobeManager.ChangeHat 2");
            Assert.False(wardrobe.wardrobeButtons[0].activeInHierarchy || wardrobe.useBtn.gameObject.activeInHierarchy);
            Assert.True(wardrobe.hatButtons[0].activeInHierarchy);
            Assert.False(wardrobe.buyHatSyrupBtn.interactable);
            Assert.True(wardrobe.conditionText.gameObject.activeSelf);
            Assert.Equal("Dapat dibeli setelah memiliki Topi Koki", wardrobe.conditionText.text);
            // Hat 1 shows the current syrup over its price, 10/3. Buying it leaves 7, stores hatId
            // 1 and puts topi0002 on the character.
            game.Do("WardrobeManager.ChangeHat 1");
            Assert.True(wardrobe.buyHatSyrupBtn.interactable);
            Assert.Equal("10/3", wardrobe.buyHatSyrupBtn.GetComponentInChildren<Text>().text);
            game.Do("WardrobeManager.BuyHatSirup");
            Assert.Equal(7, GlobalScript.Instance.totalSirup);
            Assert.Equal(1, PlayerPrefs.GetInt("hatId"));
            Assert.Contains("topi0002", Worn(wardrobe.solmeLioSpineAnimation));

            // Previewing outfit 0 and then closing returns the selection to the owned outfit 1.
            game.Do("WardrobeManager.ChangeWardrobe 0", "back");
            game.Wait(0.5f);
            Assert.False(wardrobe.wardrobePanel.activeSelf);
            Assert.Equal(1, wardrobe.selectedWardrobeId);

            // The horizontal show and close pair must also clear GlobalScript.panelActive.
            game.Do("WardrobeManager.ShowPanelHorizontally");
            game.Wait(0.5f);
            game.Do("WardrobeManager.ClosePanelHorizontally");
            game.Wait(0.5f);
            Assert.False(wardrobe.wardrobePanel.activeSelf);
            Assert.False(GlobalScript.Instance.panelActive);

            // The rate panel's character mirrors the chosen outfit and hat.
            game.Do("RatePanel.ShowPanel");
            game.Wait(0.2f);
            Assert.Equal("skin jas_hitam [costume-topi=costume-topi/topi0002]", Worn(RatePanel.Instance.solmeLioSpineAnimation));

            // After a restart, ownership and the worn outfit and hat load from PlayerPrefs onto
            // the rate, reward and crossword characters, and outfit 2 is still not owned.
            using (GameRun later = game.Restart())
            {
                later.WaitForScene("Home");
                WardrobeManager again = WardrobeManager.Instance;
                Assert.True(again.wardrobes[1].isOwned);
                Assert.True(again.hats[1].isOwned);
                Assert.False(again.wardrobes[2].isOwned);
                Assert.Equal("skin jas_hitam [costume-topi=costume-topi/topi0002]", Worn(RatePanel.Instance.solmeLioSpineAnimation));
                Assert.Equal("skin jas_hitam [costume-topi=costume-topi/topi0002]", Worn(RewardPanel.Instance.solmeLioSpineAnimation));
                Play.OpenLevel(later, "Sarapan");
                Assert.Equal("skin jas_hitam [costume-topi=costume-topi/topi0002]", Worn(CrosswordManager.Instance.mainSpineAnimation.GetComponent<SkeletonAnimation>()));
            }
        }
    }

    [Fact]
    public void SavedHatStateIsMergedBackByIndexAndTheOwnershipKeysHaveTheLastWord()
    {
        // The saved entries carry only state (ownership, use flag and effect counters) for hats 0
        // to 2, and the third entry has an empty effect.
        string saved = "[{\"isOwned\":true,\"isUsed\":false,\"effects\":[]},{\"isOwned\":true,\"isUsed\":true," +
                       "\"effects\":[{\"totalToday\":4,\"lastEffectUseDate\":\"2026-01-02T00:00:00\"}]},{\"isOwned\":true,\"effects\":[{}]}]";
        // hatIdOwned2 set to 0 disagrees with the saved ownership of hat 2.
        using (GameRun game = Play.Home(new { firstPlay = 1, hatCollections = saved, hatIdOwned2 = 0 }))
        {
            Hat[] hats = WardrobeManager.Instance.hats;
            // State is merged by index, while the name and effect value come from the definition,
            // so hat 1 keeps the saved totalToday of 4 but has value 2 and the name Topi Koki.
            Assert.True(hats[1].isOwned);
            Assert.True(hats[1].isUsed);
            Assert.Equal(4, hats[1].effects[0].totalToday);
            Assert.Equal("Topi Koki", hats[1].name);
            Assert.Equal(2, hats[1].effects[0].value);
            // The hatIdOwned2 key overrides the saved isOwned of true.
            Assert.False(hats[2].isOwned);
        }
    }
}
