using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's analytics events as the SDK stand-ins print them.
public class AnalyticsTests
{
    static StringWriter log;

    // A level race of the first story chapter, the analytics on the settings as the player's table has them.
    static void LoadStoryRace()
    {
        log = new StringWriter();
        Engine.Log = log;
        LevelData level = RaceTests.LoadRace("Story1");
        level.levelsSequence = level.gameObject.AddComponent<LevelsSequence>();
        level.levelsSequence.levelsSequence.Add(level);
    }

    static string Log()
    {
        Engine.Log = Console.Error;
        return log.ToString();
    }

    [Fact]
    public void ARaceStartSendsItsModeChapterAndFuel()
    {
        LoadStoryRace();
        RaceTests.Press("GAS", true);
        Assert.True(Engine.RunUntil(RaceTests.Stage<RaceStage>, 10f));

        string printed = Log();
        Assert.Contains("GoogleAnalytics v100 user  session False: event HardwareInfo UserAction Device=Null Device;", printed);
        Assert.Contains("event RaceStartChapter UserAction GameMode=Story;Chapter=1;Fuel=10; 100", printed);
        Assert.Contains("FB app event StoryStartRace1_Chapter1  value=success", printed);
        Assert.Contains("FirebaseAnalytics event StoryStartRace1_Chapter1 value=value=success", printed);
    }

    // A tank of fuel bought with gold: the spend, the fuel bought and its price.
    [Fact]
    public void AFuelPurchaseSendsTheSpendAndTheFuelBought()
    {
        LoadStoryRace();
        new Money(0, 20).AddIt();
        GasPopup.Show();
        Engine.Step();
        ScreenController.instance.transform.Find("GasPopup/addFuelButton").gameObject.SendMessage("OnClick");

        string printed = Log();
        Assert.Contains("event SpendGold UserAction PurchaseType=Fuel;Real=False; 100", printed);
        Assert.Contains("FirebaseAnalytics event Fuel value=type=hard_money; priceHard=2; ammount=10", printed);
        Assert.Contains("event BuyGas UserAction Lvl=1;StoryRace=1_1;DivisionRace=1_1; 100", printed);
    }

    // A step of the tutorial is counted and sent once; later events are sent each time unless asked to be unique.
    [Fact]
    public void ATutorialStepIsSentOnceAndALaterEventEachTime()
    {
        LoadStoryRace();
        Assert.True(GameEvents.Push(GameEvents.Event.TutorialNoMoneyInfo));
        Assert.False(GameEvents.Push(GameEvents.Event.TutorialNoMoneyInfo));
        Assert.True(GameEvents.Push(GameEvents.Event.BuyRaceRestart, "Chapter", "1"));
        Assert.True(GameEvents.Push(GameEvents.Event.BuyRaceRestart, "Chapter", "1"));
        Assert.False(GameEvents.Push(GameEvents.Event.BuyRaceRestart, true));

        string printed = Log();
        Assert.Single(printed.Split('\n'), l => l.Contains("event TutorialNoMoneyInfo"));
        Assert.Equal(2, Array.FindAll(printed.Split('\n'), l => l.Contains("event BuyRaceRestart UserAction Chapter=1;")).Length);
        Assert.Equal((int)GameEvents.Event.TutorialNoMoneyInfo, Settings.Instance.profile.ProgressEvents.LastTutorEvent);
    }
}
