using System;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The bank and market purchases as the game runs them: packs bought through the bank's buttons, the
// market (the Soomla stand-in) unpaid unless the test marks a product paid, the purchase checked by the
// log-store service.
public class StoreTests : IDisposable
{
    public StoreTests()
    {
        InGame.StartInGarage();
    }

    public void Dispose()
    {
        InGame.Stop();
    }

    static Money Fund()
    {
        return Settings.Instance.UpdateAndGetFund();
    }

    // The top bar's premium bank button opens the bank with the premium packs; an unpaid purchase adds
    // nothing and the bank says so.
    [Fact]
    public void BankListsPacksAndAnUnpaidPurchaseAddsNothing()
    {
        Money before = Fund();
        InGame.Click("CarInfoDesk/bankButton");

        Assert.True(ScreenController.instance.IsTop<BankScreen>());
        Assert.Equal("100", InGame.Text("BankScreen/gold_pack_1/amountLabel"));
        Assert.EndsWith("0.99", InGame.Text("BankScreen/gold_pack_1/priceLabel")); // "$0.99" once the web store gave the details
        Assert.Equal("600", InGame.Text("BankScreen/gold_pack_2/amountLabel"));
        Assert.Equal("Starter kit 2.99", InGame.Text("BankScreen/starter_kit"));
        Assert.Null(ScreenController.instance.transform.Find("BankScreen/cash_pack_1"));

        InGame.Click("BankScreen/gold_pack_1");
        Engine.Wait(1f);

        Assert.Equal("Handful of gold: the purchase did not go through (Canceled)", InGame.Text("BankScreen/messageLabel"));
        Assert.Equal(before, Fund());
        Assert.Equal(0, Settings.Instance.profile.ProgressEvents.PurchaseNumber);
    }

    // A purchase the market and the store service both hold paid: the log-store service confirms it, and
    // its money is added once and counted once.
    [Fact]
    public void PaidPurchaseIsCheckedByTheStoreServiceAndAddsItsMoneyOnce()
    {
        Money before = Fund();
        SoomlaStore.TestMarkPaid("gold_pack_1");
        TestServer.Server.MarkPaid(JcConnectionHelper.JcUUID, "gold_pack_1");
        InGame.Click("CarInfoDesk/bankButton");
        InGame.Click("BankScreen/gold_pack_1");

        Assert.True(Engine.RunUntil(() => InGame.Text("BankScreen/messageLabel") != string.Empty, 5f));
        Engine.Wait(1f);
        Assert.Equal("Handful of gold: thank you for the purchase", InGame.Text("BankScreen/messageLabel"));
        Assert.Equal(before.premium + 100, Fund().premium);
        Assert.Equal(1, Settings.Instance.profile.ProgressEvents.PurchaseNumber);
    }

    // The market holds the purchase paid but the store service knows of no payment: nothing is added, and
    // what the market gave unchecked is taken back.
    [Fact]
    public void PurchaseTheStoreServiceRejectsAddsNothing()
    {
        Money before = Fund();
        SoomlaStore.TestMarkPaid("gold_pack_2");
        InGame.Click("CarInfoDesk/bankButton");
        InGame.Click("BankScreen/gold_pack_2");
        Engine.Wait(2f);

        Assert.Equal(before, Fund());
        Assert.Equal(0, StoreInfo.GetItemByItemId(ShopDescription.PREMIUM_CURRENCY_ITEM_ID_INTERNAL).GetBalance());
        Assert.Equal(0, Settings.Instance.profile.ProgressEvents.PurchaseNumber);
    }

    // The common bank button opens the bank on the common packs; a price the fund cannot pay is refused,
    // takes nothing and opens the bank on the money it lacks; soft and hard money are added and spent.
    [Fact]
    public void PriceTheFundCannotPayIsRefusedAndOpensTheBank()
    {
        InGame.Click("CarInfoDesk/bankCommonButton");
        Assert.Equal("$ 50,000", InGame.Text("BankScreen/cash_pack_1/amountLabel"));
        Assert.Null(ScreenController.instance.transform.Find("BankScreen/gold_pack_1"));
        ScreenController.instance.PopScreen(1);

        Money before = Fund();
        Assert.Equal(0, before.premium);
        InGame.Click("GarageMenu/blueprintBuyButton");
        Assert.True(ScreenController.instance.IsTop<BankScreen>());
        Assert.Equal(Money.Type.Premium, ScreenController.instance.GetScreen<BankScreen>().moneyType);
        Assert.Equal(before, Fund());

        new Money(1000, 50).AddIt();
        Assert.True(new Money(400, 40).SpendIt(Money.SpendType.Blueprint));
        Assert.False(new Money(0, 11).SpendIt(Money.SpendType.Blueprint));
        Assert.Equal(new Money(before.common + 600, 10), Fund());
    }
}
