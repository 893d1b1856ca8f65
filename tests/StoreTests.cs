/*
 * Tests purchases, pack listings and sharing through the payment services. The cheats service
 * grants packs directly, while The.paymentService grants them only while Unibiller answers paid in
 * test. Dispose sets rubies and the premium account back to zero because Wealth outlives each
 * test.
 */
using System;
using UnityEngine;
using Xunit;

public class StoreTests : IDisposable
{
    public StoreTests()
    {
        Game.Start();
        Game.NewProgress();
    }

    public void Dispose()
    {
        Wealth.Set(WealthType.RUBIES, 0, TransactionType.Game);
        Wealth.Set(WealthType.PREMIUM_ACCOUNT, 0, TransactionType.Game);
    }

    [Fact]
    public void CheatsGrantARubyPackAndAPremiumAccount()
    {
        var cheats = Game.AddCheatsPaymentService();
        cheats.Purchase(PurchaseKind.rubies_120);
        Assert.Equal(120, Wealth.Get(WealthType.RUBIES));
        // LevelRequirementsVip.Fits stays false until the premium account is bought.
        Assert.False(new LevelRequirementsVip().Fits(Campaign.None));
        cheats.Purchase(PurchaseKind.premium_account);
        Assert.True(new LevelRequirementsVip().Fits(Campaign.None));
        UnityEngine.Object.Destroy(cheats);
    }

    [Fact]
    public void UnibillGrantsOnlyWhatWasPaid()
    {
        // Without a paid answer the purchase grants nothing. With it, rubies_50 adds 50 and no_ads
        // sets NO_ADS to 1.
        The.paymentService.Purchase(PurchaseKind.rubies_50);
        Assert.Equal(0, Wealth.Get(WealthType.RUBIES));
        Unibiller.AnswerPaidInTest(true);
        The.paymentService.Purchase(PurchaseKind.rubies_50);
        The.paymentService.Purchase(PurchaseKind.no_ads);
        // The paid answer is switched off before the checks, so later purchases go back to unpaid.
        Unibiller.AnswerPaidInTest(false);
        Assert.Equal(50, Wealth.Get(WealthType.RUBIES));
        Assert.Equal(1, Wealth.Get(WealthType.NO_ADS));
    }

    [Fact]
    public void HiddenPacksAreOnlyInTheFullList()
    {
        // The sale list holds three packs in this order, while the full list holds four, including
        // rubies_1000.
        Assert.Equal(new[] { PurchaseKind.rubies_50, PurchaseKind.rubies_120, PurchaseKind.rubies_300 }, The.paymentService.ListAvailableForSellRubiesPacks());
        Assert.Contains(PurchaseKind.rubies_1000, The.paymentService.GetAllRubiesPacks());
        Assert.Equal(4, The.paymentService.GetAllRubiesPacks().Length);
        Assert.Equal("0.99 USD", The.paymentService.GetItemPrice(PurchaseKind.rubies_50));
    }

    [Fact]
    public void AWinShareReportsTheScoreToTheLevelsLeaderboard()
    {
        // Winning None level 2 with 4321 and then sharing a Win submits that score to leaderboard
        // LEAD_None2, which is named from the campaign and level number.
        ScenesLogic.LoadLevel(Game.Level(Campaign.None, 2));
        Game.Run();
        The.gameLogic.Win(4321);
        The.paymentService.CallStreamPublish(new ShareObject { type = ShareActionTypes.Win }, false);
        Assert.Contains(4321L, Social.leaderboards["LEAD_None2"]);
        Assert.Contains("LEAD_None2: 4321", Game.Output(() => The.paymentService.ShowLeaderboard(Campaign.None, 2)));
    }

    [Fact]
    public void TheSharerLinkCarriesTheEscapedTitleMessageAndPartnerAddress()
    {
        var cheats = Game.AddCheatsPaymentService();
        // The sharer link escapes the title and message: spaces become %20, "&" becomes %26, and
        // the newline comes out as %20%0D%0A.
        var log = Game.Output(() => cheats.CallStreamPublish(new ShareObject { title = "Win & fun", message = "Level 3\nagain" }, true));
        UnityEngine.Object.Destroy(cheats);
        Assert.Contains("p[title]=Win%20%26%20fun&", log);
        Assert.Contains("p[summary]=Level%203%20%0D%0Aagain&", log);
        // The partner address is escaped as a whole with Uri.EscapeDataString.
        Assert.Contains("p[url]=" + Uri.EscapeDataString("https://play.google.com/store/apps/details?id=com.example.match3"), log);
    }
}
