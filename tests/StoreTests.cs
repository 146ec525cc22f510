/*
 * Exercises the unlock-everything offer, the coin packs and reward videos. Paid purchases fail
 * until BillingService.AnswerPaidForTests is called, and AndroidJavaObject.CompleteNextRewardVideo
 * makes the next video complete with the amount given. Results are read from the analytics save
 * data and from the popups in the show text, then checked again after TestGame.Reload.
 */
using UnityEngine;
using Xunit;

// J20 store and J21 reward ads, through the billing and ad stand-ins.
public class StoreTests
{
    /// <summary>
    /// Read on every access, so it follows the analytics object that is current after a reload.
    /// </summary>
    static AnalyticsStore Analytics { get { return SaveDataManager.Instance.PlayerAnalytics; } }

    [Fact]
    public void UnlockEverythingFailsUnpaidAndUnlocksAllWhenBillingAnswersPaid()
    {
        var host = TestGame.Fresh();
        var offer = host.Run("tap UnlockAllButtonPage", "wait 1", "show");
        Assert.Contains("screens: UnlockEverything", offer);
        Assert.Contains("Limited time offer ends in", offer);
        // The HideIfOwned widget stays invisible while the offer is unowned.
        Assert.Equal(0f, Object.FindObjectOfType<HideIfOwned>().GetComponent<UIWidget>().alpha);
        // Without a paid answer the purchase fails and the flag stays false.
        Assert.Contains("popup: 购买失败！", host.Run("tap UnlockEverythingPurchase", "show"));
        Assert.False(Analytics.HasPurchasedUnlockEverything);

        host.Run("tap PopupMessageOkButton");
        BillingService.AnswerPaidForTests();
        host.Run("tap UnlockEverythingPurchase");
        // Once paid, the flag is set, the fuel container is hidden and even the last vehicle is
        // usable; a second attempt only reports that it is already owned.
        Assert.True(Analytics.HasPurchasedUnlockEverything);
        Assert.False(FuelManager.Instance.FuelContainer.activeSelf);
        Assert.True(VehicleManager.Instance.CanUseVehicle(VehicleManager.Instance.Vehicles.Count - 1));
        Assert.Contains("popup: 已拥有!", host.Run("tap UnlockEverythingPurchase", "show"));
        // Next run the menu's offer is gone and the store screen marks it owned.
        host = TestGame.Reload();
        // FindObjectsOfType(true) includes inactive objects, so the hidden premium offer is found
        // and can be checked as inactive.
        Assert.False(Object.FindObjectsOfType<HideIfPremium>(true)[0].gameObject.activeSelf);
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.UnlockEverything);
        host.Run("wait 0.5");
        Assert.Equal(1f, Object.FindObjectOfType<HideIfOwned>().GetComponent<UIWidget>().alpha);
    }

    [Fact]
    public void CoinPacksNeedBillingAndTheOfferCountdownCarriesOver()
    {
        var host = TestGame.Fresh();
        // Yes on the about-money prompt opens the coin screen over the menu; coin pack 2 without
        // billing asks for an internet connection.
        Assert.Contains("screens: Menu, MoreCoins", host.Run("tap AboutMoney", "tap PopupMessageYesButton", "wait 0.5", "show"));
        Assert.Contains("popup: 需要互联网连接!", host.Run("tap CoinPack2", "show"));
        // Sixty seconds on the offer screen run its countdown before the quit.
        host.Run("tap PopupMessageOkButton", "tap CoinScreenClose", "tap UnlockAllButtonPage", "wait 60");
        float left = UnlockEverythingHandler.selfRef.remainingTime;
        host.Run("quit");
        TestGame.Reload();
        Assert.InRange(UnlockEverythingHandler.selfRef.remainingTime, left - 2f, left);
    }

    [Fact]
    public void RewardVideoIsCancelledUnlessCompletedAndPaysLessEachTimeInTheWindow()
    {
        var host = TestGame.Fresh();
        host.Run("tap AboutMoney", "tap PopupMessageYesButton", "wait 0.5");
        // A video that does not complete reports cancellation and pays nothing.
        Assert.Contains("popup: 奖赏广告取消。。", host.Run("tap CoinScreenOpen", "show"));
        int cash = PlayerManager.Instance.GetPlayerCash();

        // Each call arms one completion. The first video pays 1000 and the second 750, so cash
        // ends 1750 above where it started.
        AndroidJavaObject.CompleteNextRewardVideo(1000f);
        host.Run("tap PopupMessageOkButton", "tap CoinScreenOpen", "wait 1", "tap PopupMessageOkButton");
        AndroidJavaObject.CompleteNextRewardVideo(1000f);
        Assert.Contains("+750", host.Run("tap CoinScreenOpen", "show"));
        Assert.Equal(cash + 1750, PlayerManager.Instance.GetPlayerCash());
        Assert.Equal(2, Analytics.RewardAdsWatchedToday);

        // The window is 12 hours from the first ad: the next run resets the count once it has passed.
        Analytics.FirstRewardAdWatchedTodayTimestamp -= 11 * 3600;
        // Saved before each reload, since the reload restores the stored analytics.
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        TestGame.Reload();
        Assert.Equal(2, Analytics.RewardAdsWatchedToday);
        Analytics.FirstRewardAdWatchedTodayTimestamp -= 3600;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        TestGame.Reload();
        Assert.Equal(0, Analytics.RewardAdsWatchedToday);
    }
}
