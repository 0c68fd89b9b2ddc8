using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The career's lessons after the first race, in the game as the player program starts it, each with the
// profile at the point it waits for; the other lessons that show on the map are through.
public class LessonTests : IDisposable
{
    public void Dispose()
    {
        InGame.Stop();
    }

    // The lesson tested is "tournament", "present" or none of the two.
    static void Start(string lesson, params string[] won)
    {
        InGame.StartInGarage(prepare: () =>
        {
            var tips = Settings.Instance.profile.CareerData.TipsShowed;
            tips.AddRange(Enum.GetNames(typeof(MenuTips.TipType)).Where(t => t.StartsWith("Customization")));
            // The tournament's lesson comes after the team race's: the race tip after its upgrades is still to come.
            if (lesson == "tournament")
                tips.Add("ResultScreenUpgradeButton");
            else
                tips.AddRange(new[] { "UpgradeRace", "UnderGround" });
            if (lesson != "present")
                tips.AddRange(new[] { "bankPresent", "blackMarket", "Slalom2" });
            foreach (var level in won)
                Won(level);
        });
    }

    static void Won(string level)
    {
        Settings.Instance.profile.Stats[level] = new NetworkModel.LevelStats { LevelName = level, IsWon = true, WinCount = 1 };
    }

    static MenuTips.TipType Tip()
    {
        var tips = ScreenController.instance.GetScreen<MenuTips>(false);
        return ScreenController.instance.IsTop<MenuTips>() ? tips.currentTipType : MenuTips.TipType.None;
    }

    static void NextTip(MenuTips.TipType tip)
    {
        Assert.True(Engine.RunUntil(() => Tip() == tip, 5f), "no tip " + tip + ", " + Tip() + " on " + ScreenController.instance.currentScreen);
        Engine.Step(2); // the lesson's next frame: what the tip points at takes touches
    }

    static int Count(string tip)
    {
        return Settings.Instance.profile.CareerData.TipsShowed.Count(t => t == tip);
    }

    // A person's touch: refused where the collider is off.
    static void Touch(string path)
    {
        Assert.True(Takes(path), path + " takes no touch " + ScreenController.instance.currentScreen + " " + ScreenController.instance.stackScreenCount);
        InGame.Click(path);
    }

    static bool Takes(string path)
    {
        var collider = InGame.Find(path).GetComponent<Collider>();
        return collider == null || collider.enabled;
    }

    static bool IsTop<T>() where T : IScreen
    {
        return ScreenController.instance.IsTop<T>();
    }

    static MapScreen Map()
    {
        Touch("GarageMenu/raceButton");
        return ScreenController.instance.GetScreen<MapScreen>();
    }

    static void Loads(string scene)
    {
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == scene && !LoadingScreen.loadingInProgress && ScreenController.instance
            && (ScreenController.instance.IsTop<HudParts>() || ScreenController.instance.IsTop<GarageMenu>()), 20f), SceneManager.GetActiveScene().name + " " + (ScreenController.instance ? ScreenController.instance.currentScreen : "-"));
    }

    // Once the tournament is won the slaloms open: the lesson chooses the slalom pin and leaves only the
    // race button to touch until a slalom was raced, won or lost.
    [Fact]
    public void TheSlalomLessonPointsAtTheRaceButtonUntilTheSlalomWasRaced()
    {
        Start(null, "Underground1_1");
        var map = Map();
        NextTip(MenuTips.TipType.Slalom1);
        Assert.Equal(MapPin.GameMode.Slalom, map.currentPin.gameMode);
        Assert.False(Takes("MapScreen/mapSelector/Chapter1/StoryPin"));
        Touch("MapScreen/raceButton");
        Loads("Drag");
        Assert.Equal("Slalom1_1", Settings.Instance.levelData.name);
        Assert.True(GameEvents.EventState(GameEvents.Event.TutorialDivisionUnlock));

        Settings.Instance.levelData.SaveResult(false);
        Engine.Wait(2f); // the profile goes to the cloud save
        InGame.StartInGarage(restart: true);
        Map();
        Engine.Wait(1f);
        Assert.True(IsTop<MapScreen>());
        Assert.True(Takes("MapScreen/mapSelector/Chapter1/StoryPin"));
        Assert.Equal(1, Count("Slalom1"));
    }

    // Once the chapter's last slalom is won, back on the map of the garage loaded again, the map swipes to
    // the next chapter with its story chosen, once.
    [Fact]
    public void TheMapSwipesToTheNextChapterOnceAfterItsLastSlalomIsWon()
    {
        typeof(TutorialNextMap).GetField("_currentMapIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
        Start(null, "Underground1_1", "Slalom1_1");
        var map = Map();
        Engine.Wait(1f);
        Assert.Equal(0, map.mapSelector.currentIdx);
        Touch("MapScreen/mapSelector/Chapter1/SlalomPin");
        Touch("MapScreen/difficultySelector/Medium");
        Touch("MapScreen/raceButton");
        Loads("Drag");
        Assert.Equal("Slalom1_2", Settings.Instance.levelData.name);
        Settings.Instance.levelData.SaveResult(true);
        ActionButton.LoadGarage();
        Loads("Garage");
        Assert.True(Engine.RunUntil(IsTop<NewFameLevel>, 2f)); // the third win's fame level
        Touch("NewFameLevel/nextButton");

        map = Map();
        int changes = 0;
        map.mapSelector.OnMapChaged += () => changes++;
        Assert.True(Engine.RunUntil(() => MapScreen.initialSwipe, 2f));
        Assert.True(Engine.RunUntil(() => !MapScreen.initialSwipe, 3f));
        Assert.Equal(1, changes);
        Assert.Equal(1, map.mapSelector.currentIdx);
        Assert.Same(map.mapSelector.maps[1].pins[0], map.currentPin);
        map.mapSelector.currentMap.selected = -1;
        Touch("CarInfoDesk/backButton");
        Map();
        Engine.Wait(3f);
        Assert.Null(map.currentPin);
    }

    // A won race's result, once a team race is won, points at the upgrade button, which leads to the
    // upgrades; a lost one leaves the button off.
    [Fact]
    public void AfterTheTeamRaceAWonResultPointsAtTheUpgradeButtonOnce()
    {
        Start(null, "Chapter1_2");
        Engine.Paced = false;
        Map();
        Touch("MapScreen/mapSelector/Chapter1/StoryPin");
        Touch("MapScreen/raceButton");
        Loads("Drag");
        Assert.Equal("YOU LOSE", RaceTests.Result());
        Engine.Wait(1f);
        Assert.True(IsTop<ResultScreen>());
        Assert.False(InGame.Find("ResultScreen/buttonUpgrade").GetComponent<UIButton>().isEnabled);

        ActionButton.Restart();
        Loads("Drag");
        RaceTests.DriveWell();
        Assert.Equal("YOU WIN", RaceTests.Result());
        NextTip(MenuTips.TipType.ResultScreenUpgradeButton);
        Assert.False(Takes("ResultScreen/garageButton"));
        Touch("ResultScreen/buttonUpgrade");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Garage" && ScreenController.instance && IsTop<UpgradeScreen>(), 20f));

        Engine.Wait(2f);
        InGame.StartInGarage(restart: true);
        Engine.Paced = false;
        Map();
        Touch("MapScreen/mapSelector/Chapter1/StreetRacePin");
        Touch("MapScreen/raceButton");
        Loads("Drag");
        RaceTests.DriveWell();
        Assert.Equal("YOU WIN", RaceTests.Result());
        Engine.Wait(1f);
        Assert.True(IsTop<ResultScreen>());
        Assert.Equal(1, Count("ResultScreenUpgradeButton"));
    }

    // The tournament's lesson: its pin and race button with the fuel filled, the opponents, the duel's
    // booster button, a free booster for a round, then the cheap boosters; bought later, a booster is
    // paid.
    [Fact]
    public void TheTournamentLessonLeadsToAFreeBoosterOnce()
    {
        Start("tournament", "Chapter1_1", "Chapter1_2", "Chapter1_3", "Chapter1_4", "Chapter1_5");
        Assert.True(Engine.RunUntil(() => Championship.Instance.Started && Championship.Instance.TicketsCount == 3, 30f));
        GasData.SpendGasForRace();
        var map = Map();
        NextTip(MenuTips.TipType.UnderGround);
        Assert.Equal(MapPin.GameMode.Tournament, map.currentPin.gameMode);
        Assert.Equal(10, InfoCarData.instance.gasData.GetAmountInt());
        Assert.False(Takes("MapScreen/mapSelector/Chapter1/StoryPin"));
        Touch("MapScreen/raceButton");

        NextTip(MenuTips.TipType.UnderGroundSelect);
        Assert.Equal("Coupe S2", InGame.Text("UndergroundScreen/opponentList/opponent0/carName"));
        Assert.False(InGame.Find("UndergroundScreen/opponentList/opponent1").activeSelf);
        Touch("UndergroundScreen/opponentList/opponent0");
        Touch("UndergroundScreen/raceButton");
        NextTip(MenuTips.TipType.UnderGroundVS);
        Assert.Equal("Extreme", InGame.Text("UndergroundVsScreen/difficultyLabel"));
        Assert.Equal("Coupe S2", InGame.Text("UndergroundVsScreen/opponentIcon/carName"));
        Touch("UndergroundVsScreen/boosterButton");

        NextTip(MenuTips.TipType.UnderGroundBooster);
        Assert.True(InGame.Find("UndergroundBoosterScreen/Nitromethane/buyButton/button_get").activeSelf);
        Touch("UndergroundBoosterScreen/Nitromethane/buyButton");
        Assert.Equal(1, Tournament.current.boosters.RoundsLeft(BoosterData.Type.Nitromethane));
        Assert.Equal("1", InGame.Text("UndergroundBoosterScreen/Nitromethane/rounds"));
        Assert.False(InGame.Find("UndergroundBoosterScreen/Nitromethane/buyButton/button_get").activeSelf);
        Assert.True(IsTop<UndergroundBoosterScreen>());
        Touch("UndergroundBoosterScreen/Nitromethane/buyButton");
        Assert.True(IsTop<BankScreen>());
        Money.AddIt(new Money(0, 5));
        ScreenController.instance.PopScreen();
        Touch("UndergroundBoosterScreen/Nitromethane/buyButton");
        Assert.Equal(2, Tournament.current.boosters.RoundsLeft(BoosterData.Type.Nitromethane));
        Assert.Equal(0, (int)Settings.Instance.UpdateAndGetFund().premium);

        Touch("CarInfoDesk/backButton");
        Assert.Equal("Nitromethane", InGame.Text("UndergroundVsScreen/boostersLabel"));
        Touch("CarInfoDesk/backButton");
        NextTip(MenuTips.TipType.UndergroundCheapBooster);
        foreach (var tip in new[] { "UnderGround", "UnderGroundSelect", "UnderGroundVS", "UnderGroundBooster", "UndergroundCheapBooster" })
            Assert.Equal(1, Count(tip));

        Engine.Wait(2f);
        InGame.StartInGarage(restart: true);
        Map();
        NextTip(MenuTips.TipType.UpgradeRace); // at a visit of its own
        Assert.Equal(1, Count("UnderGround"));
    }

    static int Fund(bool premium = false)
    {
        var fund = Settings.Instance.UpdateAndGetFund();
        return (int)(premium ? fund.premium : fund.common);
    }

    static int Cards(UpgradeData2.UpgradeGrade grade)
    {
        var cards = Settings.Instance.profile.Inventory.UpgradeCards;
        return cards == null ? 0 : cards.Count(c => c.Grade == (int)grade && c.CarClass == (int)InfoCarData.CarClass.Chapter1);
    }

    // The bank's first common pack is the present while the lesson points at it; a touch gives its money
    // with no purchase, once.
    static void TakeBankPresent()
    {
        NextTip(MenuTips.TipType.Bank);
        Touch("CarInfoDesk/bankCommonButton");
        NextTip(MenuTips.TipType.BankPresent);
        Assert.Equal("$ 20,000", InGame.Text("BankScreen/cash_pack_1/amountLabel"));
        int fund = Fund();
        Touch("BankScreen/cash_pack_1");
        Engine.Step();
        Assert.Equal(fund + 20000, Fund());
        Assert.False(ScreenController.instance.ScreenInStack<BankScreen>());
        Assert.Equal("$ 50,000", InGame.Text("BankScreen/cash_pack_1/amountLabel"));
    }

    // Once the first slalom is won: the bank's present, then the black market's pin, a free crate and two
    // more with the reward screen's again, each card in the profile; then the slalom's harder
    // difficulty. Each comes once; after it the crates are paid until their timer runs out.
    [Fact]
    public void AfterTheFirstSlalomThePresentAndTheBlackMarketsCratesComeOnce()
    {
        Start("present", "Underground1_1", "Slalom1_1");
        Map();
        TakeBankPresent();

        NextTip(MenuTips.TipType.BlackMarketPin);
        Assert.False(Takes("MapScreen/mapSelector/Chapter1/StoryPin"));
        Touch("MapScreen/mapSelector/Chapter1/BlackMarketPin");
        NextTip(MenuTips.TipType.BlackMarket);
        Assert.Equal("FREE", InGame.Text("BlackMarketScreen/ironX1Pack/price"));
        Assert.False(Takes("BlackMarketScreen/platinumX1Pack"));
        Touch("BlackMarketScreen/ironX1Pack");
        Assert.Equal(1, Cards(UpgradeData2.UpgradeGrade.Silver));
        NextTip(MenuTips.TipType.BlackMarketRewardAgain);
        Assert.False(Takes("BlackMarketRewardScreen/btnComplete"));
        Touch("BlackMarketRewardScreen/btnAgain");
        Assert.True(IsTop<BlackMarketWinPopUp>());
        Touch("BlackMarketWinPopUp/closeButton");
        NextTip(MenuTips.TipType.BlackMarketRewardAgain);
        Touch("BlackMarketRewardScreen/btnAgain");
        NextTip(MenuTips.TipType.BlackMarketComplete);
        Touch("BlackMarketRewardScreen/btnComplete");
        Assert.True(IsTop<BlackMarketScreen>());
        Assert.Equal(3, Cards(UpgradeData2.UpgradeGrade.Silver));
        Assert.Equal(0, Fund(true));
        Engine.Step(2);
        Touch("BlackMarketScreen/ironX1Pack");
        Assert.True(IsTop<BankScreen>());
        Money.AddIt(new Money(0, 10));
        ScreenController.instance.PopScreen();
        Assert.Equal("10", InGame.Text("BlackMarketScreen/ironX1Pack/price"));
        Touch("BlackMarketScreen/ironX1Pack");
        Assert.Equal(4, Cards(UpgradeData2.UpgradeGrade.Silver));
        Assert.Equal(0, Fund(true));

        ScreenController.instance.PopScreenTo<MapScreen>();
        Touch("MapScreen/mapSelector/Chapter1/SlalomPin");
        NextTip(MenuTips.TipType.Slalom2);
        Touch("MapScreen/difficultySelector/Medium");
        Engine.Step(2);
        Assert.True(IsTop<MapScreen>());
        foreach (var tip in new[] { "bankPresent", "blackMarket", "BlackMarketComplete", "Slalom2" })
            Assert.Equal(1, Count(tip));

        int money = Fund();
        Engine.Wait(2f);
        InGame.StartInGarage(restart: true);
        Map();
        Engine.Wait(2f);
        Assert.True(IsTop<MapScreen>());
        Assert.Equal(money, Fund());
    }

    // The older present lesson, in place of the black market's: the bank's present, then the upgrade
    // shop's first pack given as the starter pack, on to the upgrades; once.
    [Fact]
    public void TheOlderPresentGivesTheBankPackAndTheStarterUpgradePackOnce()
    {
        Start("present", "Underground1_1");
        var newer = Career.instance.GetComponent<TutorialPresentAfterFirstSlalomWithBlackMarket>();
        newer.enabled = false;
        var lesson = new GameObject("TutorialPresentAfterFirstSlalom");
        lesson.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(lesson);
        var older = lesson.AddComponent<TutorialPresentAfterFirstSlalom>();
        older.completedLevel = newer.completedLevel;
        older.moneyPresent = newer.moneyPresent;
        older.startUpgradePack = new GameObject("starterPack").AddComponent<UpgradePack>();
        older.startUpgradePack.carClass = InfoCarData.CarClass.Chapter1;
        older.startUpgradePack.rewards.Add(new Reward(Reward.Type.UpgradeCard) { carClass = InfoCarData.CarClass.Chapter1, upgradeCategory = UpgradeData2.UpgradeCategory.Nitro, upgradeGrade = UpgradeData2.UpgradeGrade.Race });
        lesson.SetActive(true);
        Won("Slalom1_1");
        Map();
        TakeBankPresent();

        NextTip(MenuTips.TipType.UpgradeShop);
        Touch("MapScreen/mapSelector/Chapter1/UpgradeShopPin");
        NextTip(MenuTips.TipType.UpgradeShopPresent);
        Assert.False(Takes("UpgradeShop/pack1"));
        Touch("UpgradeShop/pack0");
        Assert.True(IsTop<UpgradeShopShow>());
        Assert.Equal("Race Nitro", InGame.Text("UpgradeShopShow/cardsLabel"));
        Assert.Equal(1, Cards(UpgradeData2.UpgradeGrade.Race));
        NextTip(MenuTips.TipType.UpgradeShopGotoUpgrades);
        Touch("UpgradeShopShow/gotoUpgradeButton");
        Assert.True(IsTop<UpgradeScreen>());
        Assert.Equal(1, Count("upgradeShopPresent"));

        // The shop's first pack is its own again, and paid.
        ScreenController.instance.PopScreen(2);
        int fund = Fund();
        Touch("UpgradeShop/pack0");
        Assert.Equal(fund - 3000, Fund());
        Assert.Equal(2, Cards(UpgradeData2.UpgradeGrade.Silver));

        int money = Fund();
        Engine.Wait(2f);
        UnityEngine.Object.Destroy(lesson);
        InGame.StartInGarage(restart: true);
        Map();
        Engine.Wait(2f);
        Assert.True(IsTop<MapScreen>());
        Assert.Equal(money, Fund());
    }
}
