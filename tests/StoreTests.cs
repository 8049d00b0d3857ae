/*
 * Drives the store on a save past stage 2 with chosen coins and store visits. The tests cover
 * buying and selecting a knife, the no-coins dialog and its coin shop, the worm reward video, the
 * store badge count, free and locked items, and frame purchase and selection across tabs 0, 1 and
 * 2. Saved edits the save and relaunches, so each test begins in play. Checks read Show's screen
 * text, NativeHelper.LastAlert, GameStatus and the GameDb.
 */
using TechMgr;
using UnityEngine;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// A save that has passed stage 2, holds these coins and has been to the store that many
    /// times, started past its fourth launch, so the title plays straight into the game.
    /// </summary>
    static Play Saved(int coins, int storeVisits = 0)
    {
        Play play = new Play();
        play.Relaunch(save =>
        {
            // Each empty StoreSession stands for one earlier store visit, so with 2 the next visit
            // is the third.
            for (int i = 0; i < storeVisits; i++)
            {
                save.storeSessionList.Add(new StoreSession());
            }
            save.appOpenCount = 4;
            save.highestStageOrderStay = 2;
            // Order 2 is stage 3, which has passed stage 2.
            save.nowStageOrder = 2;
            save.coinHoldCount = coins;
        });
        play.Run("wait 3");
        return play;
    }

    [Fact]
    public void BuyingAKnifePutsItInPlay()
    {
        using Play play = Saved(500);
        play.Run("StoreController.OnStoreBtnDown", "wait 2", "StoreController.OnTagDown 1", "wait 1");
        // Knife 4 costs 140, so 500 coins become 360, and its price label goes once it is owned.
        Assert.Contains("Price Knife 4: 140\n", play.Show());
        play.Run("StoreController.OnFrameDown 4", "wait 1", "StoreController.OnBuyBtnDown", "wait 5");
        Assert.Contains("coinText: 360\n", play.Show());
        Assert.DoesNotContain("Price Knife 4:", play.Show());
        // Selecting it sets knife type 1 and color 0, shows that knife set and closes the item
        // panel.
        play.Run("StoreController.OnSelectBtnDown", "wait 2");
        Assert.Equal(1, GameStatus.nowKnifeType);
        Assert.Equal(0, GameStatus.nowKnifeColor);
        Assert.True(GameScene.view.knifeSetList[1].color[0].activeSelf);
        Assert.DoesNotContain("itemNameText", play.Show());
        Assert.Empty(EngineLoop.Exceptions);

        // After a restart, the coins, the owned frame 4 and nowKnifeOrder 3 are read back, and the
        // knife set still shows.
        EngineLoop.Quit();
        play.Start();
        Assert.Equal(360, Datastore.GameDb.coinHoldCount);
        Assert.True(Datastore.GameDb.isSoldKnifeFrame[4]);
        Assert.Equal(3, Datastore.GameDb.nowKnifeOrder);
        Assert.True(GameScene.view.knifeSetList[1].color[0].activeSelf);
    }

    [Fact]
    public void ShortOfCoinsTheDialogOpensTheCoinShopWhichPaysOnlyForVideos()
    {
        using Play play = Saved(50);
        play.Run("StoreController.OnStoreBtnDown", "wait 2", "StoreController.OnTagDown 1", "wait 1",
            "StoreController.OnFrameDown 4", "wait 1", "StoreController.OnBuyBtnDown", "wait 1");
        Assert.StartsWith("No enough coins!", NativeHelper.LastAlert);
        // Button 1 of the no-coins dialog opens the coin shop.
        play.Run("alert 1", "wait 1");
        Assert.True(GameScene.view.iapGroup.self.activeSelf);

        // The reward video pays 30 coins, so 50 becomes 80.
        play.Run("GameController.OnIAPVideoBtnDown", "wait 6");
        Assert.Contains("coinText: 80\n", play.Show());
        // The coin pack and remove-ads buttons change no coins and leave ads enabled.
        play.Run("GameController.OnIAPCoinPackBuyBtnDown 1", "GameController.OnIAPRemoveAdsBuyBtnDown", "wait 1");
        Assert.Contains("coinText: 80\n", play.Show());
        Assert.True(Datastore.GameDb.enableAds);
        // Cancel closes the shop, and knife 4 is still not owned.
        play.Run("GameController.OnIAPCancelBtnDown", "wait 1");
        Assert.False(GameScene.view.iapGroup.self.activeSelf);
        Assert.False(Datastore.GameDb.isSoldKnifeFrame[4]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheWormOnTheThirdVisitPaysItsCoinsForAVideo()
    {
        using Play play = Saved(50, 2);
        play.Run("StoreController.OnStoreBtnDown", "wait 1");
        // The third visit creates exactly one worm session.
        Assert.Single(Datastore.GameDb.wormSession);
        int wormCoins = OGTuner.globalParam.wormRewardCoin;

        // The worm button shows its reward in the coin text, and No puts the real 50 back.
        play.Run("StoreController.OnWormBtnDown", "wait 1");
        Assert.Contains("coinText: " + wormCoins + "\n", play.Show());
        play.Run("GameController.OnWormNoBtnDown", "wait 1");
        Assert.DoesNotContain("coinText: " + wormCoins + "\n", play.Show());
        Assert.Contains("coinText: 50\n", play.Show());
        // Yes plays the video, pays the worm coins, hides the free-coin button and marks the
        // session as rewarded.
        play.Run("StoreController.OnWormBtnDown", "wait 1", "GameController.OnWormYesBtnDown", "wait 8");
        Assert.Contains("coinText: " + (50 + wormCoins) + "\n", play.Show());
        Assert.False(GameScene.storeView.wormFreeCoinBtn.activeSelf);
        Assert.True(Datastore.GameDb.wormSession[0].gotRewarded);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheBadgeCountsWhatTheCoinsBuyCheapestFirstAndFreeItemsAreNotSold()
    {
        using Play play = Saved(0);
        // Cheapest first: 100 + 100 + 140 = 340 fits in 390, the next 150 does not.
        GameScene.model.coinHoldCount = 390;
        Assert.Contains("noticeText: 3\n", play.Show());
        // At 99, below the cheapest price of 100, the badge is hidden rather than showing 0.
        GameScene.model.coinHoldCount = 99;
        Assert.DoesNotContain("noticeText", play.Show());

        play.Run("wait 1", "StoreController.OnStoreBtnDown", "wait 2", "StoreController.OnTagDown 1", "wait 1");
        string screen = play.Show();
        // Knife 1 shows no price, nor does knife 3; tapping knife 3 explains that it unlocks with
        // the boss 1 clear.
        Assert.DoesNotContain("Price Knife 1:", screen);
        Assert.DoesNotContain("Price Knife 3:", screen);
        play.Run("StoreController.OnFrameDown 3", "wait 1");
        Assert.Contains("Clear level 15 (Boss 1)", NativeHelper.LastAlert);
    }

    [Fact]
    public void AFrameIsBoughtOnceAndEachTabKeepsItsSelection()
    {
        using Play play = Saved(500);
        // Tapping frame 2 twice buys it only once, so 500 becomes 400; the new-item tap then
        // removes the banner.
        play.Run("StoreController.OnStoreBtnDown", "wait 2",
            "StoreController.OnFrameDown 2", "wait 1", "StoreController.OnFrameDown 2", "wait 1",
            "StoreController.OnNewItemPointerDown", "wait 1");
        Assert.Contains("coinText: 400\n", play.Show());
        Assert.DoesNotContain("bannerText", play.Show());
        play.Run("StoreController.OnTagDown 2", "wait 1",
            "StoreController.OnFrameDown 2", "wait 1", "StoreController.OnBuyBtnDown", "wait 5");
        play.Run("StoreController.OnTagDown 0", "wait 1");
        // Back on tab 0, the fruit frame bought earlier is still the one shown.
        Assert.Contains("itemNameText: fruit_02\n", play.Show());
        // Tapping the owned frame again selects it, and coins are down to 250 after both
        // purchases.
        play.Run("StoreController.OnFrameDown 2", "wait 1", "StoreController.OnFrameDown 2", "wait 6");
        Assert.Contains("coinText: 250\n", play.Show());
        // Fruit set 1 and wall 1 show in place of set 0 and wall 0, while the knife frame stays 1.
        Assert.True(GameScene.view.targetSetList[1].mainObj.activeSelf);
        Assert.False(GameScene.view.targetSetList[0].mainObj.activeSelf);
        Assert.True(GameScene.view.wallObj[1].activeSelf);
        Assert.False(GameScene.view.wallObj[0].activeSelf);
        Assert.Equal(2, Datastore.GameDb.selectedFruitFrame);
        Assert.Equal(2, Datastore.GameDb.selectedWallFrame);
        Assert.Equal(1, Datastore.GameDb.selectedKnifeFrame);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
