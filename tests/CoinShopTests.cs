/*
 * Tests of the coin shop opened from the garage money bar: the tabs and their prices, purchases
 * through the stubbed Google Play and Amazon stores, the free-MP offers, promotional videos
 * ordered by supplier ranks, and offer-wall points. Purchases are checked through the saved values
 * for MP, spending and bought items, and through the popups and alerts they leave. One test swaps
 * in a purchase answer that succeeds and puts the original back in a finally block, so later tests
 * still get the refusing default.
 */
using System;
using UnityEngine;
using Xunit;

public class CoinShopTests
{
    private static void Tap(string name)
    {
        GarageTests.Tap(name);
    }

    // An object of the open shop, shown or not.
    private static GameObject Shop(string path)
    {
        // `transform.Find` also reaches inactive children, which `GameObject.Find` would not, so a
        // hidden tab can be asserted inactive rather than found missing. The shop must be open
        // when this is called.
        Transform t = GameObject.Find("CoinShop(Clone)").transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    /// <summary>
    /// Reads a saved integer, with 0 when the key is absent.
    /// </summary>
    private static int Saved(string key, int defaultValue = 0)
    {
        return ValteRixPlayerPrefs.GetInt(key, defaultValue);
    }

    [Fact]
    public void TheShopOpensOnTheTabAskedShowsEachPriceAndBonusAndCloses()
    {
        World.Fresh();
        GarageTests.Enter();

        Tap("MoneyBar/BuyMP");

        Assert.True(Shop("BuyMP").active);
        Assert.False(Shop("MPtoCash").active);
        // The MP2 row's bonus is shown in the MP money format.
        Assert.Equal(Money.FormattedMPMoney(540), Shop("BuyMP/MP2/bonus").GetComponent<SpriteText>().Text);
        Assert.Equal("$1.99", Shop("BuyMP/MP2/cost").GetComponent<SpriteText>().Text);
        Assert.Equal("$74.99", Shop("BuyMP/PREMIUM_PACK/cost").GetComponent<SpriteText>().Text);
        Tap("CoinShop(Clone)/Close");
        Assert.Null(GameObject.Find("CoinShop(Clone)"));

        // The coins button opens the same shop on the cash tab.
        Tap("MoneyBar/BuyCoins");
        Assert.True(Shop("MPtoCash").active);
        Assert.Equal("$4.99", Shop("MPtoCash/DOUBLE_CASH/cost").GetComponent<SpriteText>().Text);
        Assert.Empty(HostLoop.Errors);
    }

    /// <summary>
    /// Opens the shop from the given bar button, presses the item's Buy, then runs five frames so
    /// the store's answer and its popup arrive.
    /// </summary>
    private static void Buy(string item, string opener = "MoneyBar/BuyMP")
    {
        Tap(opener);
        Tap("CoinShop(Clone)/" + item + "/Buy");
        HostLoop.RunFrames(5);
    }

    [Fact]
    public void AGooglePlayPurchaseIsRefusedWithItsMessageAndGrantsNothing()
    {
        World.Fresh();
        GarageTests.Enter();

        Buy("BuyMP/MP1");

        Assert.Equal(Localization.get(Messages.Cancelled), GameObject.Find("Popup(Clone)/Text").GetComponent<SpriteText>().Text);
        // The transaction counts as ongoing until the refusal popup is dismissed.
        Assert.True(AddCoins.ongoingTransaction);
        Tap("Popup(Clone)/OK");
        Assert.False(AddCoins.ongoingTransaction);
        Assert.Null(GameObject.Find("Popup(Clone)"));
        // The balance stays at the 10 MP a fresh player holds, and no spend is recorded.
        Assert.Equal(10, (int)Money.Instance.currentMPMoney);
        Assert.Equal(0, Saved("MoneySpentInCents"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void AnAmazonPurchaseIsRefusedWithItsMessageAndGrantsNothing()
    {
        World.Fresh();
        ValterixSettings.marketVendor = ValterixSettings.MarketVendor.Amazon;
        GarageTests.Enter();

        Tap("MoneyBar/BuyCoins");
        Tap("CoinShop(Clone)/MPtoCash/DOUBLE_CASH/Buy");
        // The Amazon answer is given twenty frames rather than the five that `Buy` allows.
        HostLoop.RunFrames(20);

        Assert.Equal(Localization.get(Messages.Cancelled), GameObject.Find("Popup(Clone)/Text").GetComponent<SpriteText>().Text);
        Tap("Popup(Clone)/OK");
        Assert.False(AddCoins.ongoingTransaction);
        Assert.Equal(0, Saved("CounterfeitMachine"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void APaidPurchaseGrantsMPWithTheBonusDoubleCashOrThePremiumPackAndRecordsTheSpend()
    {
        World.Fresh();
        Action<string> unpaid = IABAndroid.purchaseAnswer;
        // Every purchase now succeeds at once by raising the success event for the requested item.
        IABAndroid.purchaseAnswer = delegate(string sku) { IABAndroidManager.purchaseSucceededEvent(sku); };
        try
        {
            GarageTests.Enter();
            // The asserted 135 below is half of MP1's 270, matching the 50 set here.
            NotificationsHandler.inapp = 50;

            Buy("BuyMP/MP1");
            Assert.Equal(Localization.get(Messages.PurchaseComplete), GameObject.Find("Popup(Clone)/Text").GetComponent<SpriteText>().Text);
            Tap("Popup(Clone)/OK");
            // Worked total: 10 starting MP, plus 270 for MP1, plus the 135 bonus, gives 415.
            Assert.Equal(10 + 270 + 135, Saved("MPMoney"));
            Assert.Equal(99, Saved("MoneySpentInCents"));
            // A successful purchase leaves an alert dialog open.
            Assert.NotNull(AlertDialog.Current);

            Tap("CoinShop(Clone)/Close");
            Buy("MPtoCash/DOUBLE_CASH", "MoneyBar/BuyCoins");
            Tap("Popup(Clone)/OK");
            // Buying the cash doubler from the coins tab is recorded as a saved flag.
            Assert.Equal(1, Saved("CounterfeitMachine"));

            Tap("CoinShop(Clone)/Close");
            Buy("BuyMP/PREMIUM_PACK");
            Tap("Popup(Clone)/OK");
            Assert.Equal(1, Saved("PremiumPack"));
            // The premium pack adds 300 MP, marks car 7 owned, and adds 7499 cents, so the spend
            // reaches 8097 cents.
            Assert.Equal(10 + 270 + 135 + 300, Saved("MPMoney"));
            Assert.True(Serialization.LoadCarOwnedData()[7].isCarOwned);
            Assert.Equal(99 + 499 + 7499, Saved("MoneySpentInCents"));
            Assert.False(AddCoins.ongoingTransaction);
            Assert.Empty(HostLoop.Errors);
        }
        finally
        {
            IABAndroid.purchaseAnswer = unpaid;
        }
    }

    /// <summary>
    /// Opens the shop on the MP tab, then switches to the free-MP tab.
    /// </summary>
    private static void OpenFreeStuff()
    {
        Tap("MoneyBar/BuyMP");
        Tap("CoinShop(Clone)/Tabs/FreeMP");
    }

    [Fact]
    public void FreeStuffOpensTheOffersAndTheFlurryAd()
    {
        World.Fresh();
        GarageTests.Enter();
        OpenFreeStuff();
        Assert.False(Shop("BuyMP").active);

        // The log output during the tap is captured and searched for the offer wall's message.
        Assert.Contains("[Tapjoy] offer wall shown blank", ConsoleLog.While(() => Tap("CoinShop(Clone)/FreeMP/Tapjoy")));
        // With the default vendor the Flurry offer is hidden; after switching to the Chinese
        // market vendor it is shown and can be tapped.
        Assert.False(Shop("FreeMP/Flurry").active);

        ValterixSettings.marketVendor = ValterixSettings.MarketVendor.ChineseMarket;
        Tap("CoinShop(Clone)/Close");
        OpenFreeStuff();
        Assert.Contains("shown blank", ConsoleLog.While(() => Tap("CoinShop(Clone)/FreeMP/Flurry")));
    }

    [Fact]
    public void AVideoFromTheDownloadedSupplierOrderIsPlayedAndPaysTenMP()
    {
        World.Fresh();
        // The third supplier gets rank 1, so it comes first; the assertion below expects Vungle
        // for the dialog.
        VideoPreferencesServer.SetRanks(5, 2, 1, 3, 4);
        GarageTests.Enter();
        OpenFreeStuff();
        HostLoop.RunFrames(10);
        // A full alpha on the video button means a video is available.
        Assert.Equal(1f, Shop("FreeMP/Videos").GetComponent<UIButton>().color.a);

        Tap("CoinShop(Clone)/FreeMP/Videos");
        VideoDialog dialog = GameObject.Find("VideoDialog(Clone)").GetComponent<VideoDialog>();
        Assert.Equal(VideoSupplier.Vungle, dialog.promotionalVideo.GetSupplier());
        Tap("VideoDialog(Clone)/Play");
        HostLoop.RunFrames(30);

        // The 10 starting MP plus the ten paid for the video gives 20; the third supplier's saved
        // position is 1.
        Assert.Equal(20, Saved("MPMoney"));
        Assert.Equal(1, Saved("VideoSupplierCache2"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void SuppliersOfEqualRankKeepTheirOrder()
    {
        World.Fresh();
        // Vungle first; AdColony and AppCircle share rank 4 with the two the file leaves out.
        VideoPreferencesServer.SetRanks(4, 4, 1);
        GarageTests.Enter();
        HostLoop.RunFrames(10);
        // Keys 0 to 4 hold each supplier's position. Vungle takes position 1, and the rest, all at
        // rank 4, keep their listed order, giving 2, 3, 1, 4, 5.
        Assert.Equal(new[] { 2, 3, 1, 4, 5 }, Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, i => Saved("VideoSupplierCache" + i)));
    }

    [Fact]
    public void AVideoThatCannotPlayWithNoOtherSupplierLeftClosesTheDialogUnpaid()
    {
        World.Fresh();
        GarageTests.Enter();
        // Clearing the Vungle stub leaves it with no video, so the wait below is for the Flurry
        // integration to report one.
        VungleAndroid.Reset();
        OpenFreeStuff();
        Assert.True(HostLoop.RunUntil(IntegrationFlurry.IsVideoAvailable, 600));
        Tap("CoinShop(Clone)/FreeMP/Videos");
        Assert.Equal(VideoSupplier.AppCircle, GameObject.Find("VideoDialog(Clone)").GetComponent<VideoDialog>().promotionalVideo.GetSupplier());
        // The offered video is gone when Play is tapped, and no supplier after it has one.
        FlurryAndroidManager.adNotAvailableForSpaceEvent("RW_VIDEO_AD");
        Tap("VideoDialog(Clone)/Play");
        HostLoop.RunFrames(10);

        Assert.Null(GameObject.Find("VideoDialog(Clone)"));
        // No MP was paid, so the balance stays at zero.
        Assert.Equal(0, Saved("MPMoney"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheVideoButtonDimsWhenNoVideoIsAvailable()
    {
        World.Fresh();
        GarageTests.Enter();
        // Neither video SDK has a video to show.
        VungleAndroid.Reset();
        FlurryAndroidManager.adNotAvailableForSpaceEvent("RW_VIDEO_AD");
        OpenFreeStuff();
        HostLoop.RunFrames(10);
        // A dimmed button shows at 127 of 255 in alpha, compared to three decimal places.
        Assert.Equal(127f / 255f, Shop("FreeMP/Videos").GetComponent<UIButton>().color.a, 3);
    }

    [Fact]
    public void OfferWallPointsAreCreditedOnceAsMPWithTheAlert()
    {
        World.Fresh();
        GarageTests.Enter();
        TapjoyPlugin.TapPoints = 25;
        // Seven points are earned for this device's id, alongside the 25 and 5 set on the two
        // other sources.
        FlurryPointsServer.Earn(UniqueId.Id, 7);
        SponsorpayPluginAndroid.OfferPoints = 5;

        // Runs 720 frames to give the point polling time to credit all three sources.
        HostLoop.RunFrames(60 * 12);

        // Worked total: 10 starting MP plus 25, 7 and 5 gives 47, each credited once.
        Assert.Equal(10 + 25 + 7 + 5, Saved("MPMoney"));
        // There is one alert per source, three in all, and the Tapjoy alert names its 25 MP.
        Assert.Equal(3, AlertDialog.OpenAlerts.Count);
        Assert.Contains(AlertDialog.OpenAlerts, a => a.title == Localization.get(Messages.MPEarned).Replace("[mp]", "25"));
        Assert.Equal("PayPerActionPolling", AlertDialog.Current.target);
    }
}
