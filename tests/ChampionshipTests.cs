using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static InGame;

// The championship as the game joins it: the career's championship against the server stand-in, its
// screens opened through the game's buttons, its race in the host's race scene.
public class ChampionshipTests
{
    // A new player (a new guest) past the first tutorial, logged in and in the garage with the championship's
    // status in.
    static void StartInGarage()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "champ-test-" + Guid.NewGuid().ToString("N"));
        TestServer.Start();
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        JcConnectionHelper.ChangeLoginAndPassword(JcConnectionHelper.GetDefaultLogin(), JcConnectionHelper.GetDefaultPass());
        SceneManager.LoadScene("ConnectToServer");
        Engine.Step();
        Settings.Instance.profile.Stats["Tutorial1"] = new NetworkModel.LevelStats { LevelName = "Tutorial1", IsWon = true };
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Garage" && ScreenController.instance && ScreenController.instance.IsTop<GarageMenu>() && Championship.Instance.Connected, 30f));
        // The customization's and the tournament's lessons' tips on the map are not these tests'.
        Career.instance.GetComponent<TutorialCustomization>().enabled = false;
        Career.instance.GetComponent<TutorialUnderground>().enabled = false;
    }

    // Frames no faster than the wall clock, for what waits on the server (whose days run on that clock).
    static bool Until(Func<bool> condition, float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (float start = Time.unscaledTime; !condition(); )
        {
            if (Time.unscaledTime - start >= seconds)
                return false;
            Engine.Step();
            double ahead = Time.unscaledTime - start - clock.Elapsed.TotalSeconds;
            if (ahead > 0)
                Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        return true;
    }

    static T Push<T>() where T : IScreen
    {
        T screen = ScreenController.instance.PushScreen<T>();
        Engine.Step();
        return screen;
    }

    static bool Active(string path)
    {
        return Find(path).activeInHierarchy;
    }

    // The championship service as another client calls it.
    static ChampionshipService.Client Service(ServerStandIn.GameServer server)
    {
        return new ChampionshipService.Client(new TCompactProtocol(new THttpClient(new Uri(server.Settings.championshipUrl))));
    }

    // The shared server's championships made short for a test: days of the given seconds, and one prize
    // band for every place; set back after.
    sealed class ShortChampionships : IDisposable
    {
        readonly ServerStandIn.ServerSettings settings = TestServer.Start().Settings;
        readonly int dayLengthSeconds, championshipDays;
        readonly List<ChampionshipPrize> prizes;

        public ShortChampionships(int dayLength, int days)
        {
            dayLengthSeconds = settings.dayLengthSeconds;
            championshipDays = settings.championshipDays;
            prizes = settings.prizes;
            settings.dayLengthSeconds = dayLength;
            settings.championshipDays = days;
            settings.prizes = new List<ChampionshipPrize> { new ChampionshipPrize { RankInPercent = 100, Gold = 300, Cash = 1000, NextChampionshipScoreBoostInPercent = 20 } };
        }

        public void Dispose()
        {
            settings.dayLengthSeconds = dayLengthSeconds;
            settings.championshipDays = championshipDays;
            settings.prizes = prizes;
        }
    }

    // Another player's won race in the running championship.
    static void RaceAs(string name, int opponentRating)
    {
        var client = Service(TestServer.Start());
        var player = new PlayerId { Uuid = Guid.NewGuid().ToString(), Name = name };
        client.race(new ChampionshipRaceRequest
        {
            RequestId = Guid.NewGuid().ToByteArray(), ChampionshipId = client.status(new ChampionshipStatusRequest { PlayerId = player }).Status.Id,
            PlayerId = player, OpponentCarRating = opponentRating, CarClass = ChampionshipCarClass.Chapter3, Boosters = new List<BoosterType>(), IsRaceWin = true
        });
    }

    // A race of the championship's tournament, its result told as the race's finish tells it.
    static ChampionshipRaceResponse ReportRace(bool win)
    {
        Tournament tournament = Championship.Instance.tournamentLevel.GetComponent<Tournament>();
        tournament.enabled = true;
        Championship.Instance.SetupRace(0, 0, Settings.Instance.currentCar, null);
        tournament.OnRaceEnd(win);
        Assert.True(Until(() => Championship.Instance.RaceResponse != null && !Championship.Instance.RaceResultInProgress, 10f));
        tournament.enabled = false; // as the scene after the race ends it
        return Championship.Instance.RaceResponse;
    }

    // Job 1: the championship connects after login; the rules show its day, the day's bonus class, the
    // current car's bonus and the time left; on the map the announce comes once a day, without a place
    // before the first race even when others have raced.
    [Fact]
    public void TheChampionshipConnectsAndShowsItsDayBonusClassTimeAndAnnounce()
    {
        RaceAs("Rival", 10);
        StartInGarage();
        ChampionshipAnnounceManager.isShowedChampionshipAnnounce = false;

        Push<UndergroundScreen>();
        Click("UndergroundScreen/ChampionshipRulesScreenButton");

        Assert.True(Championship.Instance.Started);
        Assert.Equal("1", Text("ChampionshipRulesScreen/dayLabel"));
        Assert.Equal("Chapter1", Text("ChampionshipRulesScreen/classLabel"));
        Assert.Equal("Hatch S1: bonus", Text("ChampionshipRulesScreen/carLabel"));
        Assert.False(Active("ChampionshipRulesScreen/bonusCarButton"));
        Assert.Equal(((int)Championship.Instance.ChampionshipEndsInSeconds / 3600).ToString(), Text("ChampionshipRulesScreen/championshipTimer/label").Split(':')[0]);

        Push<MapScreen>();
        Assert.True(Until(() => ScreenController.instance.IsTop<ChampionshipAnnounceScreen>(), 10f));
        Assert.True(Active("ChampionshipAnnounceScreen/endChampTxt"));
        Assert.False(Active("ChampionshipAnnounceScreen/nextChampTxt"));
        Assert.False(Active("ChampionshipAnnounceScreen/placeTxt"));
        Assert.Equal(Championship.Instance.Status.Day, Settings.Instance.profile.ProgressEvents.ChampResult.CurrentAnnounceDay);
        Click("ChampionshipAnnounceScreen/backButton");
        Engine.Wait(5f);
        Assert.False(ScreenController.instance.ScreenInStack<ChampionshipAnnounceScreen>());
    }

    // Job 2: the race button goes on to the duel, whose race button enters the championship with a ticket
    // (the server's count drops) and loads the tournament's race.
    [Fact]
    public void EnteringTheChampionshipUsesATicketAndLoadsItsRace()
    {
        StartInGarage();
        Push<UndergroundScreen>();
        Assert.True(Until(() => Championship.Instance.TicketsCount == 3, 10f));

        Click("UndergroundScreen/raceButton");
        Click("UndergroundVsScreen/raceButton");

        Assert.Equal(2, Championship.Instance.TicketsCount);
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Underground" && !LoadingScreen.loadingInProgress && ScreenController.instance && ScreenController.instance.IsTop<HudParts>(), 30f));
        Assert.Equal("Championship1", Settings.Instance.levelData.name);
        Assert.True(Tournament.current);
        Assert.Equal(2, Service(TestServer.Server).championshipTicketsStatus(new ChampionshipTicketsStatusRequest { PlayerId = SessionInfo.Instance.GetPlayerId() }).TicketsCount);
    }

    // A used ticket comes back when the server's time for the next one is up, with no new request of the player.
    [Fact]
    public void AUsedTicketComesBackWhenItsTimeIsUp()
    {
        StartInGarage();
        Assert.True(Until(() => Championship.Instance.TicketsCount == 3, 10f));
        var settings = TestServer.Server.Settings;
        int interval = settings.ticketIntervalSeconds;
        settings.ticketIntervalSeconds = 2;
        try
        {
            Championship.Instance.SendUseTickets();
            Assert.True(Until(() => Championship.Instance.TicketsCount == 2, 5f));
            Assert.True(Until(() => Championship.Instance.TicketsCount == 3, 10f));
        }
        finally
        {
            settings.ticketIntervalSeconds = interval;
        }
    }

    // Job 2: with the tickets used (elsewhere) the server refuses to enter, and the race button opens the
    // lottery screen, which sells tickets for gold (without gold, the bank).
    [Fact]
    public void WithoutTicketsTheRaceButtonOpensTheLotteryThatSellsThem()
    {
        StartInGarage();
        var player = SessionInfo.Instance.GetPlayerId();
        for (int i = 0; i < 3; i++)
            Assert.True(Service(TestServer.Server).enterChampionship(new EnterChampionshipRequest { PlayerId = player }).RequestResult);
        Championship.Instance.Connect(false);
        Assert.True(Until(() => !Championship.Instance.Connecting && Championship.Instance.TicketsCount == 0, 10f));
        Championship.Instance.SendUseTickets();
        Assert.Equal(-1, Championship.Instance.TicketsCount);
        Assert.True(Until(() => Championship.Instance.TicketsCount == 0, 10f));
        Push<UndergroundScreen>();

        Click("UndergroundScreen/raceButton");
        Assert.True(ScreenController.instance.IsTop<GSLotteryInfoScreen>());
        Click("GSLotteryInfoScreen/ticket1BuyButton");
        Assert.True(ScreenController.instance.IsTop<BankScreen>());

        ScreenController.instance.PopScreen();
        new Money(0, 20).AddIt();
        Click("GSLotteryInfoScreen/ticket1BuyButton");

        Assert.Equal(0, (int)Settings.Instance.fund.premium);
        Assert.True(ScreenController.instance.IsTop<UndergroundScreen>());
        Assert.Equal(1, Championship.Instance.TicketsCount);
        Assert.True(Until(() => Service(TestServer.Server).championshipTicketsStatus(new ChampionshipTicketsStatusRequest { PlayerId = player }).TicketsCount == 1, 5f));
    }

    // Job 2: with a car of another class than the day's, the rules offer a car of the bonus class; its
    // popup buys it for cash, makes it the current car and repaints the tournament screen.
    [Fact]
    public void ACarOfAnotherClassIsOfferedTheDaysBonusCar()
    {
        StartInGarage();
        Settings.Instance.profile.Cars.Clear();
        Settings.Instance.AddCar("sedan_t3", 1);
        Settings.Instance.profile.CurrentCar = "sedan_t3";
        new Money(15000, 0).AddIt();
        Push<UndergroundScreen>();
        Click("UndergroundScreen/ChampionshipRulesScreenButton");
        Assert.Equal("Sedan T3: no bonus", Text("ChampionshipRulesScreen/carLabel"));

        Click("ChampionshipRulesScreen/bonusCarButton");
        Assert.Equal("Hatch S1", Text("ChampionshipCarPopUP/carTxt"));
        Assert.False(Active("ChampionshipCarPopUP/selectBtn"));
        Click("ChampionshipCarPopUP/cashBtn");

        Assert.True(Settings.Instance.HasCar("hatch_s1"));
        Assert.Equal("hatch_s1", Settings.Instance.profile.CurrentCar);
        Assert.Equal(0, (int)Settings.Instance.fund.common);
        Assert.True(ScreenController.instance.IsTop<GetRaceTypeCarScreen>()); // the new car's popup
        ScreenController.instance.PopScreen();
        Assert.True(ScreenController.instance.IsTop<UndergroundScreen>());
        Assert.Equal("Hatch S1", Text("UndergroundScreen/carLabel"));
    }

    // Job 3: a tournament race, lost, is told to the championship: the server's score and place move,
    // the championship's status takes them, the race's top desk and the win screen over the result show
    // them; a VP booster bought there adds its share of the race's score.
    [Fact]
    public void AChampionshipRaceMovesTheScoreAndPlaceShownOnTheWinScreen()
    {
        StartInGarage();
        Push<UndergroundScreen>();
        Click("UndergroundScreen/raceButton");
        Click("UndergroundVsScreen/raceButton");
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Underground" && !LoadingScreen.loadingInProgress && ScreenController.instance && ScreenController.instance.IsTop<HudParts>(), 30f));
        Assert.True(Engine.RunUntil(() => ScreenController.instance.ScreenInStack<ResultScreen>(), 60f));
        Assert.True(Until(() => ScreenController.instance.IsTop<GSUndergroundWinScreen>(), 10f));
        Engine.Step();

        var response = Championship.Instance.RaceResponse;
        var server = Service(TestServer.Server).leaderboardPlayer(new ChampionshipLeaderboardGetPlayerRequest { ChampionshipId = Championship.Instance.Status.Id, PlayerId = SessionInfo.Instance.GetPlayerId() }).PlayerInfo;
        Assert.Equal(30, response.ScoreEearnedWithBonus); // a loss, in the day's bonus class
        Assert.Equal(server.VictoryPoints, response.ScoreTotal);
        Assert.Equal(server.Rank, response.Rank);
        Assert.Equal(server.VictoryPoints, Championship.Instance.Status.Score);
        Assert.Equal(server.Rank, Championship.Instance.Status.Rank);
        Assert.Equal(server.Rank.ToString(), Text("TopInfoDesk/TRICOLOR_TopInfoDesk/champRoot/place/placeLabel"));
        Assert.False(Active("GSUndergroundWinScreen/winGO"));
        Assert.Equal(server.Rank.ToString(), Text("GSUndergroundWinScreen/loseGO/champPlaceResult/placeLabel"));
        Assert.Equal("+30", Text("GSUndergroundWinScreen/loseGO/champPlaceResult/vpEarnedLabel"));

        new Money(0, 5).AddIt();
        Click("GSUndergroundWinScreen/loseGO/champPlaceResult/vpBoosterButton");
        Assert.True(Until(() => Championship.Instance.RaceResponse.BonusPurchasedBoosterInPercent == 25, 10f));

        Assert.Equal(0, (int)Settings.Instance.fund.premium);
        Assert.Equal("+37", Text("GSUndergroundWinScreen/loseGO/champPlaceResult/vpEarnedLabel"));
        Assert.Equal((server.VictoryPoints + 7).ToString(), Text("GSUndergroundWinScreen/loseGO/champPlaceResult/vpTotalLabel"));
        Assert.False(Active("GSUndergroundWinScreen/loseGO/champPlaceResult/vpBoosterButton"));
    }

    // Job 4: the leaderboard lists the top of the server's table with the player among the others, and
    // the player's own row and place.
    [Fact]
    public void TheLeaderboardListsThePlayerAmongOthersTheServerHolds()
    {
        StartInGarage();
        RaceAs("Rival Alpha", 20000);
        RaceAs("Rival Beta", 10000);
        ReportRace(true);
        Push<UndergroundScreen>();

        Click("UndergroundScreen/GSResultTableScreenButton");
        Assert.True(Until(() => !Active("GSResultTableScreen/loadingRoot"), 10f));

        var mine = Service(TestServer.Server).leaderboardPlayer(new ChampionshipLeaderboardGetPlayerRequest { ChampionshipId = Championship.Instance.Status.Id, PlayerId = SessionInfo.Instance.GetPlayerId() }).PlayerInfo;
        Assert.Equal("Rival Alpha", Text("GSResultTableScreen/item1/nickname"));
        Assert.Equal("Rival Beta", Text("GSResultTableScreen/item2/nickname"));
        Assert.Equal("Chapter3", Text("GSResultTableScreen/item1/carClass/label"));
        Assert.Equal(JcConnectionHelper.NickName, Text("GSResultTableScreen/item" + mine.Rank + "/nickname"));
        Assert.Equal(mine.Rank.ToString(), Text("GSResultTableScreen/myPlaceLabel"));
        Assert.Equal(mine.VictoryPoints.ToString(), Text("GSResultTableScreen/myItem/vpScore"));
    }

    // Job 4: once a championship is over the map shows its end with the player's prize; leaving it
    // collects the prize once (the gold is added once), enters the new stage with the prize's boost, and
    // a lottery winner then gets the personal prize code.
    [Fact]
    public void AChampionshipsEndIsShownOnceAndItsPrizeCollectedOnce()
    {
        using (new ShortChampionships(16, 1))
        {
            // The game connects early in a championship, so the race it enters counts in that one, and the
            // prize collected and the next race fall in the one after it.
            var service = Service(TestServer.Server);
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); service.status(new ChampionshipStatusRequest()).Status.ChampionshipEndsInSeconds <= 12; Thread.Sleep(100))
                Assert.True(clock.Elapsed.TotalSeconds < 20);
            StartInGarage();
            ChampionshipAnnounceManager.isShowedChampionshipAnnounce = true;
            ReportRace(true);
            Assert.True(Until(() => Championship.Instance.LastResult != null, 30f));
            Push<MapScreen>();
            Assert.True(Until(() => ScreenController.instance.IsTop<GSChampionshipEndScreen>(), 5f));

            Assert.True(Active("GSChampionshipEndScreen/lotteryRoot"));
            Assert.Equal("300", Text("GSChampionshipEndScreen/lotteryGoldLabel").Replace(",", ""));
            Click("GSChampionshipEndScreen/backButton");

            Assert.Equal(300, (int)Settings.Instance.fund.premium);
            Assert.True(Championship.IsCollectedPrize);
            Assert.True(Until(() => ScreenController.instance.IsTop<ChampionshipPersonalPrizeScreen>(), 5f));
            Assert.Equal(SessionInfo.Instance.GetPlayerId().Uuid, Text("ChampionshipPersonalPrizeScreen/codeTxt"));
            Click("ChampionshipPersonalPrizeScreen/backButton");
            Championship.CollectPrize();
            Engine.Wait(2f);
            Assert.Equal(300, (int)Settings.Instance.fund.premium);
            Assert.True(ScreenController.instance.IsTop<MapScreen>());
            Assert.Equal(180, ReportRace(true).ScoreEearnedWithBonus); // 150 with the day's class, 20% more from the prize
        }
    }

    // Job 5: the lottery screen and the jackpot show the server's values.
    [Fact]
    public void TheLotteryAndTheJackpotShowTheServersValues()
    {
        StartInGarage();
        ReportRace(false);
        Push<UndergroundScreen>();

        Click("UndergroundScreen/GSLotteryInfoScreenButton");
        Assert.True(Until(() => !Active("GSLotteryInfoScreen/loadingRoot"), 10f));
        var lottery = Service(TestServer.Server).lottery(new LotteryRequest { PlayerId = SessionInfo.Instance.GetPlayerId() });
        Assert.Equal("1", Text("GSLotteryInfoScreen/myRaceCountLabel"));
        Assert.Equal(lottery.RaceTotalCount.ToString(), Text("GSLotteryInfoScreen/allRaceCountLabel"));
        Assert.Equal((lottery.WinChance * 100).ToString("0.00") + "%", Text("GSLotteryInfoScreen/chancePercentLabel"));
        Assert.Equal("The lottery of the championship: $ 1,000 to win", Text("GSLotteryInfoScreen/descriptionLabel"));

        Click("GSLotteryInfoScreen/backButton");
        Click("UndergroundScreen/JackpotScreenButton");
        var jackpot = Service(TestServer.Server).bigPrize();
        Assert.True(Until(() => Text("JackpotScreen/_distanceCountLabel") == string.Format("{0:0.00}", jackpot.TotalDistanceKm), 10f));
    }

    // Job 5: a resource the server grants the player is added to the money and shown until closed.
    [Fact]
    public void AResourceTheServerGrantsIsAddedAndShown()
    {
        StartInGarage();

        TestServer.Server.AddResource(SessionInfo.Instance.GetPlayerId().Uuid, ResourceType.HARD, 50, "A present from the championship");

        Assert.True(Until(() => ScreenController.instance.IsTop<GSResourcesGettingScreen>(), 10f));
        Assert.Equal(50, (int)Settings.Instance.fund.premium);
        Assert.Equal("A present from the championship", Text("GSResourcesGettingScreen/_commentLabel"));
        Click("GSResourcesGettingScreen/backButton");
        Engine.Wait(6f);
        Assert.True(ScreenController.instance.IsTop<GarageMenu>());
        Assert.Equal(50, (int)Settings.Instance.fund.premium);
    }

    // Job 6: a dealer code is refused unless the server holds it; a held one gives the dealer prize once,
    // and is refused a second time.
    [Fact]
    public void ADealerCodeIsRefusedUnlessTheServerHoldsIt()
    {
        StartInGarage();
        string code = "DEALER-" + Guid.NewGuid().ToString("N");
        Push<UndergroundScreen>();
        Push<GSEnterAbonentIDScreen>();

        Find("GSEnterAbonentIDScreen/idInput").GetComponent<UIInput>().value = code;
        Click("GSEnterAbonentIDScreen/sendButton");
        Assert.True(Until(() => Active("GSEnterAbonentIDScreen/failStatusGO"), 10f));
        Assert.False(Active("GSEnterAbonentIDScreen/getPrizeButton"));

        TestServer.Server.RegisterDeviceCode(code);
        Click("GSEnterAbonentIDScreen/againButton");
        Assert.True(Until(() => Active("GSEnterAbonentIDScreen/okStatusGO"), 10f));
        Click("GSEnterAbonentIDScreen/getPrizeButton");
        Assert.True(ScreenController.instance.IsTop<GSDealerPrizeScreen>());
        Click("GSDealerPrizeScreen/getBtn");

        Assert.Equal(50000, (int)Settings.Instance.fund.common);
        Assert.Equal(100, (int)Settings.Instance.fund.premium);
        Assert.Equal(5, Championship.ChampionshipResult.PlatinumCrates);
        Assert.True(Settings.Instance.profile.ProgressEvents.IsRecieveGSBonus);
        Assert.Equal(DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE, Service(TestServer.Server).activateDeviceCode(new DeviceCodeActivationRequest(code, "another")).Result);
    }

    // The countdown runs on game time and, after a pause, is set again from the wall clock; past its
    // end it goes on below zero.
    [Fact]
    public void TheTimerCountsDownAndIsSetAgainFromTheClock()
    {
        Engine.Reset();
        var timer = new Championship.Timer();
        timer.Init(5);

        Engine.Wait(10f);
        Assert.InRange(timer.SecondsLeft(), -5.1f, -4.9f);
        timer.Refresh();
        float afterRefresh = timer.SecondsLeft();
        Thread.Sleep(1100);
        timer.Refresh();
        Assert.InRange(afterRefresh, 0f, 5f);
        Assert.InRange(afterRefresh - timer.SecondsLeft(), 1.05f, 2f);
    }

    // The day's bonus class follows the server's day; before the first tutorial is won there is no
    // championship day; with no answer from the server the status is cleared and nothing has started.
    [Fact]
    public void TheBonusClassFollowsTheDayAndTheStatusIsClearedWithoutTheServer()
    {
        using (new ShortChampionships(3, 30))
        {
            StartInGarage();
            int day = Championship.Instance.Status.Day;
            Assert.Equal((InfoCarData.CarClass)(day % 6 + 11), Championship.DayForCarClass);
            Assert.True(Until(() => Championship.Instance.Status.Day == day + 1, 10f));
            Assert.Equal((InfoCarData.CarClass)((day + 1) % 6 + 11), Championship.DayForCarClass);

            Settings.Instance.profile.Stats.Remove("Tutorial1");
            Assert.False(Championship.IsChampionshipDay());
            Assert.Equal(InfoCarData.CarClass.Last, Championship.DayForCarClass);

            Championship.Instance.productionAddr = "http://127.0.0.1:" + TestServer.FreePort() + "/championship";
            Championship.Instance.Connect(true);
            Assert.True(Until(() => !Championship.Instance.Connecting, 20f));
            Assert.False(Championship.Instance.Connected);
            Assert.False(Championship.Instance.Started);
            Assert.True(Championship.Instance.WillBeAnnounced);
        }
    }
}
