using System;
using System.Collections.Generic;
using System.IO;
using NetworkModel;
using Thrift.Transport;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static InGame;

// The career's garage as the player program runs it: the garage scene of the host's table, with the
// store, the offers and the career the connect scene leaves, past the first tutorial.
public class GarageTests
{
    /// <summary>
    /// The prepare hook runs after Tutorial1 is marked won and before the career prefab and the
    /// scene load. Money, cars and parts it adds are therefore in place when the garage first
    /// shows.
    /// </summary>
    static void LoadGarage(Action prepare = null)
    {
        Engine.Reset();
        // A GUID-named folder for each test keeps one test's saved profile out of the next; the
        // "N" format gives 32 hex digits with no hyphens.
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "garage-test-" + Guid.NewGuid().ToString("N"));
        Open(prepare);
    }

    // The data folder as it is: the game started again.
    static void Open(Action prepare = null)
    {
        TestServer.Start();
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        // The shop stays inactive while FillPlaceholders fills it, so its components wake only
        // once it is filled.
        var shop = new GameObject("Shop");
        shop.SetActive(false);
        shop.AddComponent<ShopDescription>();
        Engine.FillPlaceholders(shop);
        shop.SetActive(true);
        var offers = new GameObject("Offers");
        // The lure's product is a ShopProduct on the same object. Its market id and 4.99 default
        // price are what the lure popup later shows as "4.99 ".
        offers.AddComponent<OfferManager>().offerUpgradeCarLure.product = offers.AddComponent<ShopProduct>();
        offers.GetComponent<ShopProduct>().productMarketId = "offer_upgrade_car_lure";
        offers.GetComponent<ShopProduct>().defaultPrice = 4.99f;
        offers.AddComponent<GetRaceTypeCarListener>();
        // Tutorial1 counts as won once, which puts the garage past the first tutorial;
        // ANewFameLevelPaysItsRewardsOnce raises its WinCount to 3 inside prepare.
        Settings.Instance.profile.Stats["Tutorial1"] = new LevelStats { LevelName = "Tutorial1", IsWon = true, WinCount = 1 };
        if (prepare != null)
            prepare();
        UnityEngine.Object.Instantiate(Player.Scenes.CareerPrefab()).SetActive(true);
        SceneManager.LoadScene("Garage");
        // This allows up to 5 seconds of frames. The instance check comes first because the
        // controller may not exist yet, and a missing Unity object converts to false.
        Assert.True(Engine.RunUntil(() => ScreenController.instance && ScreenController.instance.IsTop<GarageMenu>(), 5f));
    }

    static bool IsTop<T>() where T : IScreen
    {
        return ScreenController.instance.IsTop<T>();
    }

    /// <summary>
    /// This reads the bytes written to disk and deserializes them through Thrift's memory buffer,
    /// so assertions see what was stored, not the in-memory Settings.
    /// </summary>
    static Profile Saved()
    {
        return TMemoryBuffer.DeSerialize<Profile>(File.ReadAllBytes(Path.Combine(Engine.PersistentDataPath, "profile")));
    }

    [Fact]
    public void TheGarageShowsTheCurrentCarItsRatingTheMoneyAndTheFuel()
    {
        // 5000 common and 3 premium show as "5,000" and "3".
        LoadGarage(() => Money.AddIt(new Money(5000, 3)));

        Assert.Equal("Hatch S1", Text("CarInfoDesk/fullName"));
        Assert.Equal("1", Text("CarInfoDesk/raitingLabel"));
        Assert.Equal("2", Text("CarInfoDesk/raitingLabelEnd"));
        Assert.Equal("5,000", Text("CarInfoDesk/Money"));
        Assert.Equal("3", Text("CarInfoDesk/Premium"));
        Assert.Equal("10/10", Text("CarInfoDesk/gasCountTxt"));
        Assert.NotNull(GameObject.Find("Root/Garage/CarShower/carPlace/hatch_s1"));
        // With the garage menu on top, the info desk hides its back button.
        Assert.False(Find("CarInfoDesk/backButton").activeSelf);
    }

    // The list's click takes half a second to settle, then the car is current and the list closes.
    [Fact]
    public void AnotherOwnedCarChosenInTheCarListBecomesCurrent()
    {
        LoadGarage(() => Settings.Instance.AddCar("coupe_s2", 1));
        Click("GarageMenu/carsButton");
        Assert.True(IsTop<CarListScreen>());
        Engine.Step(3);

        Click("CarListScreen/carList/coupe_s2");
        // 0.6 seconds outlasts the half-second the list's click takes to settle.
        Engine.Wait(0.6f);

        Assert.True(IsTop<GarageMenu>());
        Assert.Equal("coupe_s2", Settings.Instance.profile.CurrentCar);
        Assert.Equal("Coupe S2", Text("CarInfoDesk/fullName"));
    }

    // A car that comes in, bought or made a race car, shows the popup with its name and picture.
    [Fact]
    public void ACarAddedOrMadeARaceCarShowsItsPopup()
    {
        LoadGarage();

        Settings.Instance.AddCar("sedan_t3", 1);
        Engine.Step(2);
        Assert.True(IsTop<GetRaceTypeCarScreen>());
        Assert.Equal("Sedan T3", Text("GetRaceTypeCarScreen/carNameTxt"));
        Assert.Equal("sedan_t3_1", Find("GetRaceTypeCarScreen/carTexture").GetComponent<UITexture>().mainTexture.name);
        Click("GetRaceTypeCarScreen/okButton");
        Assert.True(IsTop<GarageMenu>());

        Settings.Instance.UpgradeCarToRace("sedan_t3", 3);
        Engine.Step(2);
        Assert.True(IsTop<GetRaceTypeCarScreen>());
        // The race upgrade leaves the car's rating at 2.95 within three decimals.
        Assert.Equal(2.95, Settings.Instance.GetMyCar("sedan_t3").Rating, 3);
    }

    // A street car bought with common money; the money and the car are saved and there after a restart.
    [Fact]
    public void TheShopSellsACarForItsPriceAndTheCarStaysAfterARestart()
    {
        LoadGarage(() => Money.AddIt(new Money(30000, 0)));
        Click("GarageMenu/shopButton");
        Assert.True(IsTop<ShopMenu>());
        Engine.Step();
        Click("ShopMenu/carList/coupe_s2");
        Engine.Step();
        // 25,000 out of 30,000 leaves the 5,000 checked below.
        Assert.Equal("$ 25,000", Text("ShopMenu/buyCommonPriceLabel"));
        Assert.Equal("60", Text("ShopMenu/buyPremiumPriceLabel"));

        Click("ShopMenu/buyButtonCommon");

        Assert.True(IsTop<GetRaceTypeCarScreen>());
        // The purchase drops the shop from the stack, so closing the popup lands on the garage.
        Assert.True(ScreenController.instance.ScreenInStack<GarageMenu>());
        Assert.False(ScreenController.instance.ScreenInStack<ShopMenu>());
        Assert.Equal(5000, Settings.Instance.fund.common);
        // The file already names the new car before any save call, so the purchase writes the
        // profile at once.
        Assert.Equal("coupe_s2", Saved().CurrentCar);
        // A restart: prefs flushed, the engine reset and the same data folder opened again without
        // LoadGarage.
        PlayerPrefs.Save();
        Engine.Reset();
        Open();
        Assert.True(Settings.Instance.HasCar("coupe_s2"));
        // Bought with common money, the car stays a street car.
        Assert.False(Settings.Instance.GetMyCar("coupe_s2").Upgrades.RaceMod);
        Assert.Equal("5,000", Text("CarInfoDesk/Money"));
        Assert.Equal("Coupe S2", Text("CarInfoDesk/fullName"));
    }

    // An owned street car is upgraded to race for premium in the shop; the design of the car driven
    // meanwhile stays as it is.
    [Fact]
    public void TheShopUpgradesAnOwnedStreetCarAndLeavesTheDrivenCarsDesign()
    {
        LoadGarage(() =>
        {
            Money.AddIt(new Money(0, 60));
            Settings.Instance.AddCar("coupe_s2", 0);
            var decal = new NetworkModel.Decal { ShortDecalId = 2 };
            // A decal on the driven hatch's left layer; its survival shows the premium upgrade of
            // another car leaves the current car's design alone.
            Settings.Instance.currentCar.CustomDecals = new DecalLayers { LeftLayer = new List<NetworkModel.Decal> { decal }, RightLayer = new List<NetworkModel.Decal>(), TopLayer = new List<NetworkModel.Decal>() };
        });
        Click("GarageMenu/shopButton");
        Engine.Step();
        Click("ShopMenu/carList/coupe_s2");
        Engine.Step();
        Click("ShopMenu/buyButtonPremium");

        Assert.True(Settings.Instance.GetMyCar("coupe_s2").Upgrades.RaceMod);
        // 60 premium pays the 60 price exactly, leaving 0.
        Assert.Equal(0, (int)Settings.Instance.fund.premium);
        Assert.Equal("hatch_s1", Settings.Instance.currentCar.Model);
        Assert.Single(Settings.Instance.currentCar.CustomDecals.LeftLayer);
    }

    // Short of either money, the shop sells nothing and opens the bank; so does the info desk's bank button.
    [Fact]
    public void WithoutTheMoneyTheShopOpensTheBank()
    {
        // 20,000 is under the 25,000 common price and 50 under the 60 premium price, so each buy
        // button fails.
        LoadGarage(() => Money.AddIt(new Money(20000, 50)));
        Click("GarageMenu/shopButton");
        Engine.Step();
        Click("ShopMenu/carList/coupe_s2");

        Click("ShopMenu/buyButtonCommon");
        Assert.True(IsTop<BankScreen>());
        Assert.Equal("ShopBuyStreet", BankScreen.Transition);
        // Popping the bank returns to the shop, so the second button can be tried.
        ScreenController.instance.PopScreen();
        Click("ShopMenu/buyButtonPremium");
        Assert.True(IsTop<BankScreen>());
        Assert.Equal("ShopBuyRace", BankScreen.Transition);

        Assert.False(Settings.Instance.HasCar("coupe_s2"));
        // Neither failed buy took any money.
        Assert.Equal(new Money(20000, 50), Settings.Instance.fund);
        ScreenController.instance.PopScreen();
        Click("CarInfoDesk/bankCommonButton");
        Assert.True(IsTop<BankScreen>());
        // Opened from the info desk over the shop, the bank's transition is "ShopMenu".
        Assert.Equal("ShopMenu", BankScreen.Transition);
    }

    // A part a grade up for its price: the rating shown rises once updated; without the money, the bank.
    [Fact]
    public void APartBoughtRaisesTheRatingShownAndWithoutMoneyTheBankOpens()
    {
        // The part costs 750, so 1000 leaves 250, which cannot pay for the next grade.
        LoadGarage(() => Money.AddIt(new Money(1000, 0)));
        Click("GarageMenu/upgradeButton");
        Assert.Equal("Nothing", Text("UpgradeScreen/gradeLabel"));
        Assert.Equal("$ 750", Text("UpgradeScreen/priceLabel"));

        Click("UpgradeScreen/buyButton");
        // The rating updates over time; the one-second wait lets it finish before the end label
        // reads 3.
        Assert.True(Settings.Instance.IsRatingUpdating);
        Engine.Wait(1f);

        Assert.Equal("3", Text("CarInfoDesk/raitingLabelEnd"));
        Assert.Equal("Silver", Text("UpgradeScreen/gradeLabel"));
        Assert.Equal(250, Settings.Instance.fund.common);
        // The saved rating is already the upgraded 1.35.
        Assert.Equal(1.35, Saved().Cars[0].Rating, 3);
        Click("UpgradeScreen/buyButton");
        Assert.True(IsTop<BankScreen>());
        // The engine stays Silver after the unpaid second buy.
        Assert.Equal("Silver", new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades)[UpgradeData2.UpgradeCategory.Engine].ToString());
    }

    // A car bought with worse parts than the best owned car: its parts for premium money at once.
    [Fact]
    public void ACarThatComesInIsOfferedTheBestCarsPartsForPremium()
    {
        LoadGarage(() =>
        {
            Money.AddIt(new Money(0, 20));
            // The best owned car gets a Race engine and Silver tires, and its rating comes from
            // CarRating for those parts.
            var parts = new UpgradeData2.UpgradeList();
            parts[UpgradeData2.UpgradeCategory.Engine] = UpgradeData2.UpgradeGrade.Race;
            parts[UpgradeData2.UpgradeCategory.Tires] = UpgradeData2.UpgradeGrade.Silver;
            Settings.Instance.currentCar.Upgrades = parts.ToNetworkModel();
            Settings.Instance.currentCar.Rating = CarRating.GetRating("hatch_s1", parts);
        });

        // The car added after loading finds a better owned car, so the upgrade popup shows in
        // place of the race-car popup.
        Settings.Instance.AddCar("coupe_s2", 1);
        Engine.Step(2);
        Assert.True(IsTop<NewCarUpgradePopup>());
        Assert.False(ScreenController.instance.ScreenInStack<GetRaceTypeCarScreen>());
        Assert.Equal("6", Text("NewCarUpgradePopup/currentRaiting/right"));
        Assert.Equal("9", Text("NewCarUpgradePopup/nextUpgradedRaiting/right"));
        // 25,000 x (0.12 + 0.05) = 4,250 common, half of it in hundreds: 21 premium.
        Assert.Equal("21", Text("NewCarUpgradePopup/goodPrince"));
        // 20 premium is one short of 21, so the bank opens.
        Click("NewCarUpgradePopup/upgradeBtn");
        Assert.True(IsTop<BankScreen>());

        // One more premium makes exactly 21, so the paid upgrade leaves 0.
        Money.AddIt(new Money(0, 1));
        ScreenController.instance.PopScreen();
        Click("NewCarUpgradePopup/upgradeBtn");
        Engine.Step(3);
        Assert.Equal(0, Settings.Instance.fund.premium);
        Assert.Equal("coupe_s2", Settings.Instance.profile.CurrentCar);
        Assert.Equal("9", Text("CarInfoDesk/raitingLabelEnd"));
        // The new car gets exactly one Race engine part from the best car.
        Assert.Equal(1, new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades).Count(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Race));
    }

    // Turned down, the offer runs on as the lure: its garage button with the time left, and its popup
    // once, showing the market price and what it gives.
    [Fact]
    public void ATurnedDownOfferRunsOnAsTheLure()
    {
        LoadGarage(() =>
        {
            var parts = new UpgradeData2.UpgradeList();
            parts[UpgradeData2.UpgradeCategory.Engine] = UpgradeData2.UpgradeGrade.Race;
            Settings.Instance.currentCar.Upgrades = parts.ToNetworkModel();
            Settings.Instance.currentCar.Rating = CarRating.GetRating("hatch_s1", parts);
        });
        Settings.Instance.AddCar("coupe_s2", 1);
        Engine.Step(2);

        // Declining the upgrade offer leads on to the lure popup.
        Click("NewCarUpgradePopup/cancelBtn");
        Engine.Step();

        Assert.True(IsTop<UpgradeCarLurePopup>());
        Assert.Equal("x1", Text("UpgradeCarLurePopup/upgradeNum"));
        Assert.Equal("4.99 ", Text("UpgradeCarLurePopup/priceRealLbl"));
        Click("UpgradeCarLurePopup/laterButton");
        // The wait is past a second after "later". The timer's "23:59:5" prefix accepts any of
        // 23:59:50 to 23:59:59 left.
        Engine.Wait(1.1f);
        Assert.True(IsTop<GarageMenu>());
        Assert.True(Find("GarageMenu/upgradeCarLure/button").activeSelf);
        Assert.StartsWith("23:59:5", Text("GarageMenu/upgradeCarLure/timer/label"));
    }

    // A restart of a race costs a unit of fuel; with none left, the gas popup comes instead.
    [Fact]
    public void ARaceRestartCostsFuelAndWithoutFuelTheGasPopupComes()
    {
        // The object LoadRace returns gets sceneName "Drag" before the frames run.
        RaceTests.LoadRace("Story1").sceneName = "Drag";
        Assert.True(Engine.RunUntil(() => StagesManager.CurrentStages().Exists(s => s is RaceStage), 10f));
        Click("HudParts/pauseBtn");
        Click("PauseScreen/restartButton");

        Assert.True(Engine.RunUntil(() => ScreenController.instance && ScreenController.instance.IsTop<HudParts>(), 10f));
        // The restart took one unit from the full tank of 10.
        Assert.Equal("9/10", Text("TopInfoDesk/TRICOLOR_TopInfoDesk/gasCountTxt"));
        // The loop spends until none is left, so the next restart finds an empty tank.
        while (GasData.SpendGasForRace())
        {
        }
        Assert.True(Engine.RunUntil(() => StagesManager.CurrentStages().Exists(s => s is RaceStage), 10f));
        Click("HudParts/pauseBtn");
        Click("PauseScreen/restartButton");

        Assert.True(IsTop<GasPopup>());
        Assert.True(Find("GasPopup/warningLabel").activeSelf);
        Click("GasPopup/freeGasButton");
        Click("GetFreeGasPopup/watchButton");
        // Watching for free gas gives back one unit.
        Assert.Equal(1, InfoCarData.instance.gasData.GetAmountInt());
    }

    // One unit comes back every unitDelay seconds, up to the tank.
    [Fact]
    public void FuelRefillsOverTimeUpToTheTank()
    {
        // No garage here: only the server and the prefab builder, with the fuel read from
        // PlayerPrefs through InfoCarData.
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "garage-test-" + Guid.NewGuid().ToString("N"));
        TestServer.Start();
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        PlayerPrefs.SetFloat("GasAmount", 0f);
        // An empty tank stamped 1250 seconds ago reads as 2 units. That puts the refill delay
        // between about 417 and 625 seconds.
        PlayerPrefs.SetString("GasTime", DateTime.Now.AddSeconds(-1250).Ticks.ToString());
        Assert.Equal(2, InfoCarData.instance.gasData.GetAmountInt());

        // A day ago gives far more units than the tank holds, so the amount stops at 10.
        PlayerPrefs.SetString("GasTime", DateTime.Now.AddDays(-1).Ticks.ToString());
        PlayerPrefs.Save();
        // The reset makes the gas data load again from the saved prefs.
        Engine.Reset();
        Assert.Equal(10, InfoCarData.instance.gasData.GetAmountInt());
    }

    // Three wins make fame level 2: its popup pays premium money and fills the tank, once.
    [Fact]
    public void ANewFameLevelPaysItsRewardsOnce()
    {
        LoadGarage(() =>
        {
            // Three wins reach fame level 2. Spending one unit first makes the full-tank reward
            // visible, raising 9 back to 10.
            Settings.Instance.profile.Stats["Tutorial1"].WinCount = 3;
            GasData.SpendGasForRace();
        });
        Engine.Step(2);

        Assert.True(IsTop<NewFameLevel>());
        Assert.Equal("2", Text("NewFameLevel/newLevelLabel"));
        Assert.Equal("10", Text("NewFameLevel/premiumRewardLabel"));
        Assert.Equal("10/10", Text("NewFameLevel/fullTankLabel"));
        Assert.Equal(10, Settings.Instance.fund.premium);
        Assert.Equal(10, InfoCarData.instance.gasData.GetAmountInt());
        Click("NewFameLevel/nextButton");
        Engine.Step(2);
        Assert.True(IsTop<GarageMenu>());
        // The rewards were already paid when the popup showed, so none are left to take.
        Assert.Empty(Fame.instance.TakeAllRewards());
    }
}
