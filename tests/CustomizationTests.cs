using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The customization as the player program runs it from the garage: the stock paints, the decals and their
// lesson, kept in the profile across a restart of the game.
public class CustomizationTests : IDisposable
{
    static readonly Color Red = new Color(0.8f, 0.1f, 0.1f, 1f), Blue = new Color(0.1f, 0.2f, 0.8f, 1f);

    public void Dispose()
    {
        InGame.Stop();
    }

    // The lessons before the map's race tip after the upgrades are through: the customization's, the
    // tournament's and the team race's upgrade button.
    static void PastTheUpgradeButton()
    {
        var tips = Settings.Instance.profile.CareerData.TipsShowed;
        tips.AddRange(Enum.GetNames(typeof(MenuTips.TipType)).Where(t => t.StartsWith("Customization")));
        tips.AddRange(new[] { "UnderGround", "ResultScreenUpgradeButton" });
    }

    // The map's race tip after the upgrades, on the street race with only the race button to touch; then
    // back in the garage.
    static void RaceTipAfterTheUpgrades()
    {
        Touch("GarageMenu/raceButton");
        NextTip(MenuTips.TipType.UpgradeRace);
        Engine.Step(2);
        Assert.Equal(MapPin.GameMode.Ladder, ScreenController.instance.GetScreen<MapScreen>().currentPin.gameMode);
        Assert.False(InGame.Find("MapScreen/mapSelector/Chapter1/StoryPin").GetComponent<Collider>().enabled);
        Assert.True(InGame.Find("MapScreen/raceButton").GetComponent<Collider>().enabled);
        Touch("CarInfoDesk/backButton");
        Touch("CarInfoDesk/backButton");
        Assert.True(IsTop<GarageMenu>());
    }

    // Past the race tip after the upgrades the garage's customization button is on; the money given to the
    // new guest.
    static void StartWith(Money money)
    {
        InGame.StartInGarage(prepare: PastTheUpgradeButton);
        RaceTipAfterTheUpgrades();
        Money.AddIt(money);
    }

    // A person's touch: only on a button that takes it (its collider on).
    static void Touch(string path)
    {
        var collider = InGame.Find(path).GetComponent<Collider>();
        Assert.True(collider == null || collider.enabled, path + " takes no touch");
        InGame.Click(path);
    }

    static bool IsTop<T>() where T : IScreen
    {
        return ScreenController.instance.IsTop<T>();
    }

    static CarPaint Car()
    {
        return CarShower.holder.Resolve().carVisual.carPaint;
    }

    static Money Fund()
    {
        return Settings.Instance.UpdateAndGetFund();
    }

    static void OpenDecals()
    {
        Touch("GarageMenu/customButton");
        Touch("CustomizationMainScreen/decalButton");
        Engine.Wait(0.5f);
    }

    static void AddDecal(string decalId)
    {
        Touch("CustomizationDecalsScreen/buttonAddDecal");
        Assert.True(IsTop<DecalSelestionScreen>());
        Touch("Customisation_decals_select/" + decalId);
        Engine.Step(2);
    }

    [Fact]
    public void AStockPaintIsPaidKeptInTheProfileAndShownAfterARestart()
    {
        StartWith(new Money(5000, 0));
        Touch("GarageMenu/customButton");
        Assert.True(IsTop<CustomizationMainScreen>());
        Touch("CustomizationMainScreen/stockButton");
        Assert.True(IsTop<CustomizationStockScreen>());
        Assert.Equal(Red, Car().color);

        Touch("CustomizationStockScreen/carColor/color1");
        Assert.Equal(Blue, Car().color);
        Touch("CustomizationStockScreen/buyButton");

        Assert.True(IsTop<CustomizationMainScreen>());
        Assert.Equal(new Money(2000, 0), Fund());
        Assert.Equal(2, Settings.Instance.currentCar.PaintId);
        Engine.Wait(2f); // the profile goes to the cloud save
        InGame.StartInGarage(restart: true);
        Assert.Equal(2, Settings.Instance.currentCar.PaintId);
        Assert.Equal(Blue, Car().color);
    }

    // Without the money the bank opens and the car keeps its paint; leaving shows that paint again. The
    // car's own paint is not for sale.
    [Fact]
    public void APaintBeyondTheMoneyOpensTheBankAndLeavingShowsTheCarsOwnPaint()
    {
        StartWith(new Money(1000, 0));
        Touch("GarageMenu/customButton");
        Touch("CustomizationMainScreen/stockButton");
        Touch("CustomizationStockScreen/carColor/color1");
        Touch("CustomizationStockScreen/buyButton");

        Assert.True(IsTop<BankScreen>());
        Assert.Equal("CustomizationStock", BankScreen.Transition);
        Assert.Equal(new Money(1000, 0), Fund());
        Assert.Equal(0, Settings.Instance.currentCar.PaintId);
        Touch("CarInfoDesk/backButton");
        Touch("CarInfoDesk/backButton");
        Assert.True(IsTop<CustomizationMainScreen>());
        Assert.Equal(Red, Car().color);

        Settings.Instance.currentCar.PaintId = 1;
        Touch("CustomizationMainScreen/stockButton");
        Assert.False(InGame.Find("CustomizationStockScreen/buyButton").GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void ADecalIsPlacedColouredAndRemovedAndTheBoughtDesignIsKept()
    {
        StartWith(new Money(0, 20));
        OpenDecals();

        AddDecal("star_2");
        InGame.Find("CustomizationDecalsScreen/carTapZone").SendMessage("OnDrag", new Vector2(128f, -72f));
        Touch("CustomizationDecalsScreen/colorPicker/yellow");
        Engine.Step(2);
        AddDecal("flame_11");
        Assert.Equal("7", InGame.Text("CustomizationDecalsScreen/priceLabel"));
        Touch("CustomizationDecalsScreen/removeButton");
        Engine.Step(2);
        Assert.Equal("2", InGame.Text("CustomizationDecalsScreen/priceLabel"));
        var left = Car().decals.GetLayersForView(0);
        Assert.Single(left);
        Assert.Equal(0.6f, left[0].x, 3);
        Assert.Equal(0.4f, left[0].y, 3);
        Assert.Equal(new Color32(255, 204, 0, 255), left[0].color);

        Touch("CustomizationDecalsScreen/buyButton");
        Assert.True(IsTop<CustomizationMainScreen>());
        Assert.Equal(new Money(0, 18), Fund());
        var saved = Settings.Instance.currentCar.CustomDecals.LeftLayer;
        Assert.Equal(2, saved[0].ShortDecalId);
        Assert.Equal(Settings.customPresetId, Settings.Instance.currentCar.PaintId);
        Engine.Wait(2f); // the profile goes to the cloud save
        InGame.StartInGarage(restart: true);
        left = Car().decals.GetLayersForView(0);
        Assert.Equal("star_2", Assert.Single(left).decalId);
        Assert.Equal(0.6f, left[0].x, 3);
        Assert.Equal(new Color32(255, 204, 0, 255), left[0].color);
        Assert.Equal(Red, Car().color);
    }

    // Only the decals the saved design lacks are paid for; without the premium the bank opens and nothing
    // is saved; backing out of a changed design asks first, and leaving drops it.
    [Fact]
    public void NewDecalsArePaidForAndAnUnpaidDesignIsNotKept()
    {
        StartWith(new Money(0, 3));
        OpenDecals();
        AddDecal("stripe_1");
        Touch("CustomizationDecalsScreen/buyButton");
        Touch("CarInfoDesk/backButton");
        OpenDecals();
        Assert.Equal(0, InGame.Find("CustomizationDecalsScreen/decalsList").GetComponent<DecalsList>().GetPrice().premium);

        AddDecal("skull_12");
        Assert.Equal("5", InGame.Text("CustomizationDecalsScreen/priceLabel"));
        Touch("CustomizationDecalsScreen/buyButton");
        Assert.True(IsTop<BankScreen>());
        Assert.Equal("CustomizationDecals", BankScreen.Transition);
        Assert.Single(Settings.Instance.currentCar.CustomDecals.LeftLayer);
        Touch("CarInfoDesk/backButton");
        Assert.True(IsTop<CustomizationDecalsScreen>());
        AddDecal("number_3");
        Touch("CarInfoDesk/backButton");
        Assert.Equal("Customisation_exit_popup", ScreenController.instance.currentScreen);
        Touch("Customisation_exit_popup/leaveButton");
        Assert.True(IsTop<CustomizationMainScreen>());
        Assert.Equal("stripe_1", Assert.Single(Car().decals.GetLayersForView(0)).decalId);
    }

    static MenuTips.TipType Tip()
    {
        return IsTop<MenuTips>() ? ScreenController.instance.GetScreen<MenuTips>().currentTipType : MenuTips.TipType.None;
    }

    static void NextTip(MenuTips.TipType tip)
    {
        Assert.True(Engine.RunUntil(() => Tip() == tip, 3f), "no tip " + tip);
    }

    // Past its lesson the customization is off until, after the team race's upgrades, the map's tip points
    // at the street race; then the garage's button opens it.
    [Fact]
    public void PastItsLessonTheCustomizationOpensAgainAfterTheRaceTipThatFollowsTheUpgrades()
    {
        InGame.StartInGarage(prepare: PastTheUpgradeButton);
        Assert.False(InGame.Find("GarageMenu/customButton").GetComponent<UIButton>().isEnabled);
        RaceTipAfterTheUpgrades();
        Touch("GarageMenu/customButton");
        Assert.True(IsTop<CustomizationMainScreen>());
    }

    // Once the first race is won the lesson waits for the map: a bonus, back to the garage, the
    // customization button and each screen's buttons in turn; it comes no more once it was through.
    [Fact]
    public void TheCustomizationLessonLeadsFromTheMapThroughPaintAndDecalsOnce()
    {
        // The tournament's lesson, which also shows on the map, is through.
        InGame.StartInGarage(prepare: () => Settings.Instance.profile.CareerData.TipsShowed.Add("UnderGround"));
        Money.AddIt(new Money(5000, 0));
        Assert.False(InGame.Find("GarageMenu/customButton").GetComponent<UIButton>().isEnabled);
        ScreenController.instance.PushScreen<MapScreen>();
        NextTip(MenuTips.TipType.CustomizationMap);
        Assert.Equal(new Money(6000, 10), Fund());
        Touch("CarInfoDesk/backButton");
        NextTip(MenuTips.TipType.CustomizationGarage);
        Touch("GarageMenu/customButton");
        NextTip(MenuTips.TipType.CustomizationMainColor);
        Touch("CustomizationMainScreen/stockButton");
        NextTip(MenuTips.TipType.CustomizationStock);
        Touch("CustomizationStockScreen/carColor/color1");
        Touch("CustomizationStockScreen/buyButton");
        NextTip(MenuTips.TipType.CustomizationMainDecal);
        Touch("CustomizationMainScreen/decalButton");
        NextTip(MenuTips.TipType.CustomizationDecal);
        // The tip may come a frame before the screen's list shows its first side (at a physics step); a person's touch comes later.
        Assert.True(Engine.RunUntil(() => InGame.Find("CustomizationDecalsScreen/leftDecalsFlag").activeSelf, 1f));
        Touch("CustomizationDecalsScreen/buttonShowTop");
        NextTip(MenuTips.TipType.CustomizationDecalButtonClick);
        Touch("CustomizationDecalsScreen/buttonAddDecal");
        NextTip(MenuTips.TipType.CustomizationDecalSelect);
        Touch("Customisation_decals_select/stripe_1");
        NextTip(MenuTips.TipType.CustomizationDecalApply);
        Touch("CustomizationDecalsScreen/buyButton");
        NextTip(MenuTips.TipType.CustomizationMainWheels);

        Assert.Equal(new Money(3000, 8), Fund());
        Assert.Equal(2, Settings.Instance.currentCar.PaintId == Settings.customPresetId ? Settings.Instance.currentCar.CustomPresetInfo.PaintId : 0);
        Assert.Equal(1, Assert.Single(Settings.Instance.currentCar.CustomDecals.TopLayer).ShortDecalId);
        var tips = Settings.Instance.profile.CareerData.TipsShowed;
        foreach (var tip in new[] { "CustomizationMap", "CustomizationGarage", "CustomizationMainColor", "CustomizationStock", "CustomizationMainDecal", "CustomizationDecal", "CustomizationDecalButtonClick", "CustomizationDecalSelect", "CustomizationDecalApply", "CustomizationMainWheels" })
            Assert.Single(tips.FindAll(t => t == tip));

        Engine.Wait(2f); // the profile goes to the cloud save
        InGame.StartInGarage(restart: true);
        ScreenController.instance.PushScreen<MapScreen>();
        Engine.Wait(2.5f);
        Assert.True(IsTop<MapScreen>());
        Assert.Equal(3000, Fund().common);
        Assert.Single(Settings.Instance.profile.CareerData.TipsShowed.FindAll(t => t == "CustomizationMap"));
    }
}
