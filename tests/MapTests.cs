using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static InGame;

// The map of the host's career (a story of five levels, the second a team race, a street race and a
// tournament), opened by the garage's race button in a career past the first tutorial.
public class MapTests : IDisposable
{
    public void Dispose()
    {
        InGame.Stop();
    }

    // The garage with the career and the store as the connect scene leaves them (as RaceTests does for a
    // race); or, logged in, through the connect scene itself, against the server stand-in.
    static MapScreen OpenMap(Action<NetworkModel.Profile> prepare = null, bool login = false)
    {
        if (login)
        {
            // The map shows the tournament once the career's championship has its status.
            InGame.StartInGarage(prepare: prepare == null ? (Action)null : () => prepare(Settings.Instance.profile));
            Assert.True(Until(() => Championship.Instance.Started && Championship.Instance.TicketsCount == 3));
            return ReopenMap();
        }
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "map-test-" + Guid.NewGuid().ToString("N"));
        TestServer.Start();
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        Won("Tutorial1");
        if (prepare != null)
            prepare(Settings.Instance.profile);
        Settings.Instance.SaveProfile();
        Player.Scenes.Shop().SetActive(true);
        UnityEngine.Object.Instantiate(Player.Scenes.CareerPrefab()).SetActive(true);
        SceneManager.LoadScene("Garage"); // the career's championship: no login, so not connected

        return ReopenMap();
    }

    // The garage loaded again (as after a race), then its race button.
    static MapScreen ReopenMap()
    {
        Assert.True(Until(() => ScreenController.instance && ScreenController.instance.IsTop<GarageMenu>() && !LoadingScreen.loadingInProgress));
        Click("GarageMenu/raceButton");
        Assert.True(ScreenController.instance.IsTop<MapScreen>());
        return ScreenController.instance.GetScreen<MapScreen>();
    }

    // Steps until the condition holds, at most 30 seconds of the wall clock: the server answers in
    // real time.
    static bool Until(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 30)
                return false;
            Engine.Step();
            System.Threading.Thread.Sleep(10);
        }
        return true;
    }

    // A ticket used, once the server has answered (it sets the next ticket's time).
    static void UseTicket()
    {
        var refresh = Championship.Instance.TicketRefreshTime;
        Championship.Instance.SendUseTickets();
        Assert.True(Until(() => Championship.Instance.TicketRefreshTime != refresh));
    }

    static void Won(string level, int wins = 1)
    {
        Settings.Instance.profile.Stats[level] = new NetworkModel.LevelStats { LevelName = level, IsWon = true, WinCount = wins };
    }

    // The tournament opens after the story's levels.
    static void StoryWon(NetworkModel.Profile profile)
    {
        for (int i = 1; i <= 5; i++)
            Won("Chapter1_" + i);
    }

    static T Pin<T>(string name) where T : MapPin
    {
        return Find("MapScreen/mapSelector/Chapter1/" + name).GetComponent<T>();
    }

    static void Select(string pin)
    {
        Click("MapScreen/mapSelector/Chapter1/" + pin);
        Engine.Step();
    }

    static LevelMapPoint.State Point(string level)
    {
        return Find("MapScreen/mapSelector/Chapter1/Point" + level).GetComponent<LevelMapPoint>().state;
    }

    static void LoadsRace(string level)
    {
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Drag" && ScreenController.instance && ScreenController.instance.IsTop<HudParts>() && !LoadingScreen.loadingInProgress));
        Assert.Equal(level, Settings.Instance.levelData.name);
    }

    static void Reenable(Component c)
    {
        c.gameObject.SetActive(false);
        c.gameObject.SetActive(true);
    }

    [Fact]
    public void TheMapShowsTheChapterAndItsLevelsAndTheNextOpensOnceTheFirstIsWon()
    {
        var map = OpenMap();
        Select("StoryPin");
        Assert.Equal(MapPin.GameMode.Story, map.currentPin.gameMode);
        Assert.Equal(0f, Pin<MapPin>("StoryPin").succeedBar.fillAmount);
        Assert.Equal(LevelMapPoint.State.Open, Point("Chapter1_1"));
        Assert.Equal(LevelMapPoint.State.Hide, Point("Chapter1_2"));
        Assert.False(Find("MapScreen/mapSelector/Chapter1/PointChapter1_2").GetComponent<UISprite>().enabled);

        int gas = InfoCarData.instance.gasData.GetAmountInt();
        Click("MapScreen/raceButton");
        LoadsRace("Chapter1_1");
        Assert.Equal(gas - 1, InfoCarData.instance.gasData.GetAmountInt());

        Settings.Instance.levelData.SaveResult(true);
        ActionButton.LoadGarage();
        ReopenMap();
        Assert.Equal(LevelMapPoint.State.Complete, Point("Chapter1_1"));
        Assert.Equal(LevelMapPoint.State.Open, Point("Chapter1_2"));
        Assert.Equal(0.2f, Pin<MapPin>("StoryPin").succeedBar.fillAmount);

        // A level point's button loads its level.
        Click("MapScreen/mapSelector/Chapter1/PointChapter1_1");
        LoadsRace("Chapter1_1");
    }

    // A point opens as default-opened or by the cheat; a chapter whose required one is not complete is
    // hidden, and a completed one takes no touch and no race.
    [Fact]
    public void LevelPointsAndChapterPinsFollowTheCareer()
    {
        var map = OpenMap(StoryWon);
        var story = Career.instance.sequences[0];
        Assert.Equal(LevelMapPoint.State.Complete, Point("Chapter1_2"));
        Assert.False(Pin<MapPin>("StoryPin").toggle.enabled);
        Assert.False(Pin<MapPin>("StoryPin").GetComponent<Collider>().enabled);
        map.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Story);
        Engine.Step();
        Assert.False(map.raceButton.gameObject.activeSelf);

        Settings.Instance.profile.Stats.Clear();
        var point = Find("MapScreen/mapSelector/Chapter1/PointChapter1_2").GetComponent<LevelMapPoint>();
        story.defaultOpened.Add(story.levelsSequence[1]);
        Reenable(point);
        Assert.Equal(LevelMapPoint.State.Open, point.state);
        story.defaultOpened.Clear();
        CheatMenu.unlockAll = true;
        Reenable(point);
        CheatMenu.unlockAll = false;
        Assert.Equal(LevelMapPoint.State.Open, point.state);
        Reenable(point);
        Assert.Equal(LevelMapPoint.State.Hide, point.state);

        Career.instance.sequences[1].requiredSequence = story;
        Reenable(map.mapSelector.currentMap);
        Assert.False(Pin<MapPin>("StreetRacePin").gameObject.activeSelf);
    }

    [Fact]
    public void AStreetRacePinFillsWithThePointsOfItsWinsAndMovesOnAsItsPrizeIsCollected()
    {
        var map = OpenMap(p => Won("StreetRace1_1", 3));
        var pin = Pin<MapPinStreetRace>("StreetRacePin");
        Assert.Equal(1f, pin.rewardBar.fillAmount);

        pin.OnCollected();
        Reenable(pin);
        Assert.Equal(0.5f, pin.rewardBar.fillAmount);
        Assert.Equal(1, Settings.Instance.profile.CareerData.StreetRaceStages["StreetRace1"]);

        Select("StreetRacePin");
        Click("MapScreen/raceButton");
        LoadsRace("StreetRace1_1");
    }

    // The pins that the host's career has none of, on a page of their own.
    [Fact]
    public void ThePinsOfTheOtherModesTellTheirStateAndTimeLeft()
    {
        var map = OpenMap();
        var page = new GameObject("Page");
        page.SetActive(false);
        T Add<T>(string name, bool toggle = false) where T : MapPin
        {
            var go = new GameObject(name);
            if (toggle)
                go.AddComponent<UIToggle>();
            var pin = go.AddComponent<T>();
            pin.transform.SetParent(page.transform);
            pin.levels = Career.instance.sequences[0];
            Engine.FillPlaceholders(pin.gameObject);
            Engine.FillPlaceholders(pin.gameObject);
            return pin;
        }
        var pro = Add<MapPinCareerProfessional>("Pro");
        pro.levels.gameObject.AddComponent<CareerProfReward>().rewards.Add(new Reward());
        var daily = Add<MapPinDailyRace>("Daily", true);
        var market = Add<MapPinBlackMarket>("Market");
        var workshop = Add<MapPinWorkShop>("Workshop");
        var split = Add<MapPinSplitScreen>("Split");
        StoryWon(Settings.Instance.profile);
        Assert.False(Settings.Instance.profile.ProgressEvents.DailyRace.Activated);
        page.SetActive(true);
        Engine.Step();

        Assert.False(pro.isCompleted);
        Assert.Single(pro.rewards);
        pro.OnCollected();
        Assert.True(pro.isCompleted);

        Assert.True(daily.isAvailable);
        Assert.True(Settings.Instance.profile.ProgressEvents.DailyRace.Activated);
        Assert.False(daily.isLocked);
        Assert.InRange(TimerEventsContainer.Get(TimerEvents.DailyRace).value, 86000f, 86400f);
        MapPinDailyRace.SetEstimatedStr(3725, daily.timeLabelHours, daily.timeLabelMin, daily.timeLabelSec);
        Assert.Equal("1:02:05", daily.timeLabelHours.text + ":" + daily.timeLabelMin.text + ":" + daily.timeLabelSec.text);
        Assert.Single(daily.toggle.onChange); // its choice goes on to the map once the pin is open

        var freeGroup = (GameObject)typeof(MapPinBlackMarket).GetField("freeGroup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(market);
        Assert.True(freeGroup.activeSelf);
        TimerEventsContainer.Get(TimerEvents.IronCrate).PreemptiveCheck();
        TimerEventsContainer.Get(TimerEvents.PlatinumCrate).PreemptiveCheck();
        Engine.Step();
        Assert.False(freeGroup.activeSelf);

        var timer = (CustomTimer)typeof(MapPinWorkShop).GetField("customTimer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(workshop);
        Assert.False(timer.gameObject.activeSelf);
        Settings.Instance.profile.ProgressEvents.Workshop = new NetworkModel.WorkshopInfo();
        timer.timerEvent = TimerEvents.Workshop;
        TimerEventsContainer.Get(TimerEvents.Workshop).PreemptiveCheck();
        Reenable(workshop);
        Engine.Step(2);
        Assert.True(timer.gameObject.activeSelf);
        Assert.Matches(@"^(23:59:5\d|24:00:00)$", timer.label.text);

        split.gameObject.SendMessage("OnClick");
        Assert.True(ScreenController.instance.IsTop<LocalMultiplayerMainScreen>());
    }

    // Until the championship starts (here, with no login, it never does) the locked pin stands in for
    // the tournament: five career races first, then the announcement.
    [Fact]
    public void TheLockedTournamentPinCountsTheCareerRacesLeftUntilTheChampionshipStarts()
    {
        OpenMap(p => Won("Chapter1_1"));
        Engine.Step();
        Assert.False(Pin<MapPinTournament>("TournamentPin").gameObject.activeSelf);
        Assert.True(Find("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root").activeSelf);
        Assert.Equal("4 career races to go", Text("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root/raceCountLabel"));
        Assert.False(Find("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root/soonBeAvailableLabel").activeSelf);

        CheatMenu.unlockAll = true;
        Engine.Step();
        CheatMenu.unlockAll = false;
        Assert.True(Find("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root/soonBeAvailableLabel").activeSelf);
        Assert.False(Find("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root/raceCountLabel").activeSelf);
    }

    // With the championship started the locked pin counts down with each story level won, and the
    // tournament's pin takes its place with the fifth.
    [Fact]
    public void TheLockedTournamentPinCountsDownTheStoryAndTheTournamentComesWithItsFifthLevel()
    {
        var map = OpenMap(login: true);
        for (int won = 0; won < 5; won++)
        {
            Engine.Step();
            Assert.Equal((5 - won) + " career races to go", Text("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root/raceCountLabel"));
            Won("Chapter1_" + (won + 1));
            Reenable(map.mapSelector.currentMap);
            Assert.Equal(won == 4, Pin<MapPinTournament>("TournamentPin").gameObject.activeSelf);
        }
        Engine.Step();
        Assert.False(Find("MapScreen/mapSelector/Chapter1/TournamentLockedPin/root").activeSelf);
    }

    // Once the second chapter is open the map opens on its page; a person's drag to the right turns back
    // to the first chapter, to the left on to the second, each change told.
    [Fact]
    public void ADragAcrossTheMapPagesBackAndForth()
    {
        var map = OpenMap(p =>
        {
            Won("Underground1_1");
            Won("Slalom1_1");
            Won("Slalom1_2");
            p.CareerData.TipsShowed.AddRange(new[] { "bankPresent", "blackMarket", "Slalom2" }); // the lessons after the first slalom
        });
        int changes = 0;
        map.mapSelector.OnMapChaged += () => changes++;
        Assert.Equal(1, map.mapSelector.currentIdx);
        Drag(300f);
        Assert.Equal(0, map.mapSelector.currentIdx);
        Assert.True(Find("MapScreen/mapSelector/Chapter1").activeSelf);
        Assert.False(Find("MapScreen/mapSelector/Chapter2").activeSelf);
        Drag(-300f);
        Assert.Equal(1, map.mapSelector.currentIdx);
        Assert.True(Find("MapScreen/mapSelector/Chapter2").activeSelf);
        Assert.Equal(2, changes);
    }

    // A person's drag on the map: a press, the move in screen pixels, a release.
    static void Drag(float dx)
    {
        var selector = Find("MapScreen/mapSelector");
        Assert.True(selector.GetComponent<Collider>().enabled);
        selector.SendMessage("OnPress", true);
        selector.SendMessage("OnDrag", new Vector2(dx, 0f));
        selector.SendMessage("OnPress", false);
        Engine.Step();
    }

    [Fact]
    public void ATeamLevelOpensTheCarSelectWhoseRaceButtonLoadsItWithBothCars()
    {
        var map = OpenMap(p =>
        {
            Won("Chapter1_1");
            Settings.Instance.AddCar("coupe_s2", 0);
        });
        int gas = InfoCarData.instance.gasData.GetAmountInt();
        Select("StoryPin");
        Click("MapScreen/raceButton");

        Assert.True(ScreenController.instance.IsTop<SecondCarSelect>());
        Engine.Step(3);
        Assert.Equal("You & Kristine", Text("SecondCarSelect/playerCars"));
        Assert.Equal("Monty & Justin Carr", Text("SecondCarSelect/opponentCars"));
        Assert.Equal("Hatch S1", Text("SecondCarSelect/playerCar1Icon/carName"));
        Assert.Equal("Coupe S2", Text("SecondCarSelect/playerCar2Icon/carName"));
        // The cars' quarter-mile times by their ratings, 17.75 + 16.78, against 16 + 17.5: the opponents
        // are faster.
        Assert.True(Find("SecondCarSelect/Extreme").activeSelf);
        Assert.False(Find("SecondCarSelect/Easy").activeSelf);
        Assert.True(Find("SecondCarSelect/raceGroup").activeSelf);

        Click("SecondCarSelect/raceGroup/raceButton");
        LoadsRace("Chapter1_2");
        var cars = Settings.Instance.levelData.playerData;
        Assert.Equal(new[] { "hatch_s1", "coupe_s2" }, cars.ConvertAll(c => c.car).ToArray());
        Assert.Equal(new[] { "You", "Kristine" }, cars.ConvertAll(c => c.storyName).ToArray());
        Assert.Equal(gas - 1, InfoCarData.instance.gasData.GetAmountInt());
    }

    // With one car of the chapter the rental car is the second: a race with it is paid for with
    // premium, the bank opens without; a shop car is bought the same way.
    [Fact]
    public void WithOneCarTheRentalCarIsPaidForOneRace()
    {
        OpenMap(p => Won("Chapter1_1"));
        Select("StoryPin");
        Click("MapScreen/raceButton");
        Engine.Step(3);
        Assert.Equal("Muscle V8", Text("SecondCarSelect/playerCar2Icon/carName"));
        Assert.False(Find("SecondCarSelect/raceGroup").activeSelf);
        Assert.True(Find("SecondCarSelect/buyRaceGroup").activeSelf);

        Click("SecondCarSelect/buyRaceGroup/oneRaceButton");
        Assert.True(ScreenController.instance.IsTop<BankScreen>());
        Assert.Equal("GetKristi", BankScreen.Transition);
        ScreenController.instance.PopScreen();
        Engine.Step(3); // the screen is shown again: its car list is made again

        Click("SecondCarSelect/availableCars/sedan_t3");
        Assert.True(Find("SecondCarSelect/buyCarGroup").activeSelf);
        Assert.Equal("120", Text("SecondCarSelect/price"));
        Assert.Equal("24000$", Text("SecondCarSelect/saveOnUpgradesLabed"));
        Click("SecondCarSelect/buyCarGroup/buyButton");
        Assert.Equal("EstafetaBuyCar", BankScreen.Transition);
        ScreenController.instance.PopScreen();
        Engine.Step(3);

        Money.AddIt(new Money(0, 50));
        Click("SecondCarSelect/availableCars/muscle_v8");
        Click("SecondCarSelect/buyRaceGroup/oneRaceButton");
        Assert.Equal(30, (int)Settings.Instance.UpdateAndGetFund().premium);
        Assert.True(Find("SecondCarSelect/raceGroup").activeSelf);
        Assert.True(Find("SecondCarSelect/Easy").activeSelf); // 17.75 + 12.55 against 33.5
        Click("SecondCarSelect/raceGroup/raceButton");
        LoadsRace("Chapter1_2");
        Assert.Equal("muscle_v8", Settings.Instance.levelData.playerData[1].car);
        Assert.False(Settings.Instance.profile.ProgressEvents.KristiCarOwned);
    }

    // The team race runs its legs one after another: the person drives the team's car of each against
    // the opponent of its place, the rental car the second; the total times decide, so a first leg lost
    // by a late launch is made up by the second.
    [Fact]
    public void TheTeamRaceRunsItsCarsOneAfterAnotherAndTheTotalTimeDecides()
    {
        OpenMap(p =>
        {
            Won("Chapter1_1");
            p.ProgressEvents.KristiCarOwned = true; // the rental paid
        });
        Select("StoryPin");
        Click("MapScreen/raceButton");
        Engine.Step(3);
        Click("SecondCarSelect/raceGroup/raceButton");
        LoadsRace("Chapter1_2");
        Func<string, CarDragRace> car = name => CarDragRace.holder.Resolve(name);
        Func<CarDragRace, float> time = c => RaceStats.Instance.GetCarStats(c).raceTime;
        CarDragRace first = car("player"), monty = car("opponent1");
        Assert.Equal("hatch_s1", first.carName);
        Assert.Equal("coupe_s2", monty.carName);

        RaceTests.DriveWell(() => RaceTests.Stage<RaceStage>() && time(first) > 0.7f);
        Assert.True(time(monty) < time(first));
        Assert.Null(car("opponent1"));
        Assert.Equal("muscle_v8", car("player").carName);
        Assert.Equal("hatch_s1", car("opponent2").carName);
        RaceTests.DriveWell();

        Assert.Equal("YOU WIN", RaceTests.Result());
        float team = time(first) + time(car("player"));
        Assert.Equal(team.ToString("0.00") + " s", Text("ResultScreen/timeLabel"));
        Assert.True(Settings.Instance.profile.Stats["Chapter1_2"].IsWon);
    }

    [Fact]
    public void ATournamentStartsWithATicketOrFromTheBarForPremium()
    {
        var map = OpenMap(StoryWon, login: true);
        Select("TournamentPin");
        Assert.Equal("Championship ends in:", map.tournamentBar.descriptionLabel.text);
        Assert.False(map.tournamentBar.payRaceGroup.activeSelf);

        var refresh = Championship.Instance.TicketRefreshTime;
        Click("MapScreen/raceButton");
        Click("UndergroundScreen/raceButton");
        Click("UndergroundVsScreen/raceButton");
        LoadsRace("Underground1_1");
        Assert.Equal("Underground1", Tournament.current.name);
        Assert.True(Until(() => Championship.Instance.TicketRefreshTime != refresh));
        Assert.Equal(2, Championship.Instance.TicketsCount);

        ActionButton.LoadGarage();
        map = ReopenMap();
        Assert.Null(Tournament.current);
        UseTicket();
        UseTicket();
        Assert.Equal(0, Championship.Instance.TicketsCount);
        Select("TournamentPin");
        Assert.True(map.currentPin.isLocked);
        Assert.True(map.tournamentBar.payRaceGroup.activeSelf);
        Assert.False(map.raceButton.gameObject.activeSelf);
        Assert.StartsWith("0:", Text("MapScreen/mapSelector/Chapter1/TournamentPin/timer/label"));

        Click("MapScreen/tournamentBar/payRaceGroup/raceBuyButton");
        Assert.Equal("BuyTournamentFromBar", BankScreen.Transition);
        ScreenController.instance.PopScreen();
        Money.AddIt(new Money(0, 50));
        int premium = (int)Settings.Instance.UpdateAndGetFund().premium; // with the customization lesson's bonus once it came
        Click("MapScreen/tournamentBar/payRaceGroup/raceBuyButton");
        LoadsRace("Underground1_1");
        Assert.Equal(premium - 20, (int)Settings.Instance.UpdateAndGetFund().premium);
        Assert.Equal(0, Championship.Instance.TicketsCount);
    }

    // The story won and two launch races behind (their lessons learned), the customization's, the team
    // race's and its upgrades', the tournament's and the slalom pin's lessons through; the map's tournament
    // with its wins so far, and a race of it entered with a ticket.
    static void EnterTournament(int wins)
    {
        OpenMap(p =>
        {
            StoryWon(p);
            p.CareerData.TipsShowed.AddRange(Enum.GetNames(typeof(MenuTips.TipType)).Where(t => t.StartsWith("Customization")));
            p.CareerData.TipsShowed.AddRange(new[] { "ResultScreenUpgradeButton", "UpgradeRace", "UnderGround", "LaunchButtonStart", "LaunchButtonStart", "LaunchButtonCountDown", "LaunchButtonCountDown", "LaunchButtonPress", "LaunchButtonPress" });
            p.Tournaments["Underground1"] = new NetworkModel.TournamentStats { Wins = wins };
            p.Stats["Slalom1_1"] = new NetworkModel.LevelStats { LevelName = "Slalom1_1" }; // raced: its lesson through
        }, login: true);
        Select("TournamentPin");
        Click("MapScreen/raceButton");
        Click("UndergroundScreen/raceButton");
        Click("UndergroundVsScreen/raceButton");
        LoadsRace("Underground1_1");
    }

    // A won round is recorded in the profile; the pin stays open for the next ticket, and the tournament
    // passed with its last win gives way to the next of its sequence.
    [Fact]
    public void AWonTournamentRoundIsRecordedAndAPassedTournamentGivesWayToTheNext()
    {
        EnterTournament(2);
        RaceTests.DriveWell();
        Assert.Equal("YOU WIN", RaceTests.Result());
        Assert.Equal(3, Settings.Instance.profile.Tournaments["Underground1"].Wins);

        ActionButton.LoadGarage();
        Assert.True(Until(() => ScreenController.instance && ScreenController.instance.IsTop<NewFameLevel>())); // the win's fame
        Click("NewFameLevel/nextButton");
        var map = ReopenMap();
        Select("TournamentPin");
        Assert.True(Pin<MapPinTournament>("TournamentPin").GetComponent<Collider>().enabled);
        Assert.True(map.raceButton.gameObject.activeSelf);
        Assert.Equal("Underground2", map.mapSelector.currentMap.GetCurrentTournament().name);
    }

    // A lost round whose launch came after the opponent's shows the reaction time's tip once, and the
    // championship's screen comes once it is closed.
    [Fact]
    public void ALostTournamentRoundWithALateLaunchShowsTheReactionTimeTipOnce()
    {
        EnterTournament(0);
        RaceTests.Press("GAS", true);
        Assert.True(Engine.RunUntil(RaceTests.Stage<RaceStage>, 10f));
        Engine.Wait(1f);
        RaceTests.Press("LAUNCH", true);
        Assert.NotEqual("YOU WIN", RaceTests.Result());
        Assert.True(Engine.RunUntil(() => ScreenController.instance.IsTop<MenuTips>() && ScreenController.instance.GetScreen<MenuTips>().currentTipType == MenuTips.TipType.ReactionTime, 5f));
        Assert.True(Until(() => Championship.Instance.RaceResponse != null && !Championship.Instance.RaceResultInProgress));
        Engine.Step(2);
        Assert.True(ScreenController.instance.IsTop<MenuTips>());
        Click("MenuTips/ReactionTime/hitZone");
        Assert.True(Until(() => ScreenController.instance.IsTop<GSUndergroundWinScreen>()));
        Assert.Single(Settings.Instance.profile.CareerData.TipsShowed.FindAll(t => t == "ReactionTime"));
        Assert.Equal(0, Settings.Instance.profile.Tournaments["Underground1"].Wins);
    }
}
