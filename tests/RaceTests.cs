/*
 * Runs drag races in-process. LoadRace resets the engine, points services at the test server,
 * builds a level and loads its scene until the HUD or a tip screen is on top. The tests then drive
 * the player's car by sending press and click messages to HUD objects, waiting with
 * Engine.RunUntil, within a limit in seconds, for conditions asserted true. The career tests seed
 * the profile's shown tips to choose which lessons run.
 */
using System;
using System.IO;
using Thrift.Transport;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A drag race as the player program runs it: the race scene of the host's table, driven through the
// HUD's buttons.
public class RaceTests
{
    // The race scene of a level, with a new profile and the store as the connect scene leaves them.
    internal static LevelData LoadRace(string levelName)
    {
        // The level object survives the scene load through DontDestroyOnLoad. Its one opponent has
        // a 17 s time, and its 5000 prize is what the win test later finds as "$ 5,000" and in the
        // fund.
        return LoadRace(() =>
        {
            var level = new GameObject(levelName).AddComponent<LevelData>();
            UnityEngine.Object.DontDestroyOnLoad(level.gameObject);
            level.sceneName = "Tutorial";
            level.opponentData.Add(new LevelData.OpponentCar { car = "coupe_s2", Time = 17f });
            level.prize = 5000f;
            return level;
        });
    }

    // The first tutorial race of the player's career, with the career's lessons, or a quarter-mile race.
    static LevelData LoadFirstTutorial(params string[] tipsShowed)
    {
        return LoadRace(() =>
        {
            // Tips are added before the career prefab is instantiated. Passing any tips also turns
            // the first tutorial into a quarter-mile race.
            Settings.Instance.profile.CareerData.TipsShowed.AddRange(tipsShowed);
            var career = UnityEngine.Object.Instantiate(Player.Scenes.CareerPrefab());
            career.SetActive(true);
            LevelData level = career.GetComponent<TutorialFirst>().firstTutorial;
            if (tipsShowed.Length > 0)
                level.raceType = LevelData.RaceType.RACE_1_4_MILE;
            return level;
        });
    }

    static LevelData LoadRace(Func<LevelData> makeLevel)
    {
        // The engine is reset and given a fresh data folder and both builders before the shop and
        // the level are made. Settings.levelData is set before the scene loads.
        Engine.Reset();
        Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "race-test-" + Guid.NewGuid().ToString("N"));
        TestServer.Start(); // the settings that point every service at the server stand-in
        Engine.SceneBuilder = Player.Scenes.Build;
        Engine.PrefabBuilder = Player.Scenes.Prefab;
        Player.Scenes.Shop().SetActive(true);

        LevelData level = makeLevel();
        Settings.Instance.levelData = level;
        SceneManager.LoadScene(level.sceneName);
        // A tutorial opens with a tip screen above the HUD, so either counts as ready.
        Assert.True(Engine.RunUntil(() => ScreenController.instance && (ScreenController.instance.IsTop<HudParts>() || ScreenController.instance.IsTop<MenuTips>()), 5f));
        return level;
    }

    static MenuTips.TipType Tip()
    {
        var tips = ScreenController.instance.GetScreen<MenuTips>(false);
        // A MenuTips screen that exists but is not on top gives None.
        return ScreenController.instance.IsTop<MenuTips>() ? tips.currentTipType : MenuTips.TipType.None;
    }

    static int Count(string tip)
    {
        // TipsShowed holds one entry per showing, so a tip shown twice counts 2.
        return Settings.Instance.profile.CareerData.TipsShowed.FindAll(t => t == tip).Count;
    }

    static GameObject Hud(string path)
    {
        return ScreenController.instance.transform.Find(path).gameObject;
    }

    // A frame to see the HUD as it is now, then the press.
    internal static void Press(string button, bool pressed)
    {
        // The first step lets the HUD catch up with changes since the last frame, such as a
        // control just enabled; the second lets the press take effect.
        Engine.Step();
        Hud("HudParts/" + button).SendMessage("OnPress", pressed);
        Engine.Step();
    }

    static void Click(string path)
    {
        Hud(path).SendMessage("OnClick");
        Engine.Step();
    }

    internal static bool Stage<T>() where T : StageBase
    {
        // True when any of the current stages is a T.
        return StagesManager.CurrentStages().Exists(s => s is T);
    }

    static CarDragRace Car(string name)
    {
        return CarDragRace.holder.Resolve(name);
    }

    // Gas held, the launch at the start signal (or in the stage given) and each gear up from the perfect window on.
    internal static void DriveWell(Func<bool> launchStage = null)
    {
        // The false-start test passes Stage<Countdown> here to launch before the signal.
        Press("GAS", true);
        Assert.True(Engine.RunUntil(launchStage ?? Stage<RaceStage>, 10f));
        Press("LAUNCH", true);
        CarDragRace player = Car("player");
        Assert.True(Engine.RunUntil(() =>
        {
            var car = player.pelvaLix;
            // Gear up is pressed only while the grade is Perfect or better, the car is above 5
            // km/h and no shift is under way, so one window gives one shift. The loop ends when
            // the player's car finishes, within 30 s.
            if (player.rpmInterpolator.GetActionGrade() >= CarRpmInterpolator.ExtGrade.Perfect && car.speedKMH > 5f && !car.isShifting)
                Press("GEAR_UP", true);
            return player.finished;
        }, 30f));
    }

    internal static string Result()
    {
        // The result screen only has to be in the stack, since a tip may sit above it.
        Assert.True(Engine.RunUntil(() => ScreenController.instance.ScreenInStack<ResultScreen>(), 40f));
        return Hud("ResultScreen/resultLabel").GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheFirstOverTheFinishWinsAndTheWinIsSavedInTheProfile()
    {
        LevelData level = LoadRace("Tutorial1");
        Assert.True(Engine.RunUntil(Stage<Countdown>, 10f));

        DriveWell();

        Assert.Equal("YOU WIN", Result());
        Assert.Equal(1, RaceStats.Instance.GetCarStats("player").place);
        Assert.Equal(2, RaceStats.Instance.GetCarStats("opponent1").place);
        Assert.Equal("$ 5,000", Hud("ResultScreen/prizeLabel").GetComponent<UILabel>().text);
        // The profile file shows the win was saved, keyed by the level object's name, "Tutorial1".
        var saved = TMemoryBuffer.DeSerialize<NetworkModel.Profile>(File.ReadAllBytes(Path.Combine(Engine.PersistentDataPath, "profile")));
        Assert.True(saved.Stats[level.name].IsWon);
        Assert.Equal(1, saved.Stats[level.name].WinCount);
        // The level's 5000 prize reaches the common fund.
        Assert.Equal(5000, (int)Settings.Instance.fund.common);

        Click("ResultScreen/garageButton");
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Garage" && !LoadingScreen.loadingInProgress, 20f));
    }

    [Fact]
    public void APersonWhoDoesNothingLosesToTheOpponent()
    {
        LevelData level = LoadRace("Tutorial1");

        Assert.Equal("YOU LOSE", Result());
        Assert.Equal(1, RaceStats.Instance.GetCarStats("opponent1").place);
        // With no input the opponent is first and the player's place is 0.
        Assert.Equal(0, RaceStats.Instance.GetCarStats("player").place);
        Assert.False(Settings.Instance.profile.Stats[level.name].IsWon);
    }

    [Fact]
    public void ALaunchBeforeTheStartSignalLosesEvenFirstOverTheFinish()
    {
        LoadRace("Tutorial1");

        // The launch comes during the countdown, so isFalseStart is set and the race is lost
        // though the player's place is still 1.
        DriveWell(Stage<Countdown>);

        Assert.Equal("YOU LOSE", Result());
        Assert.True(Car("player").isFalseStart);
        Assert.Equal(1, RaceStats.Instance.GetCarStats("player").place);
    }

    [Fact]
    public void TheHudShowsTheEnabledControlsTheTimeAndTheShiftMessages()
    {
        LoadRace("Tutorial1");
        Assert.True(Engine.RunUntil(Stage<RaceStage>, 10f));
        // Removing LAUNCH takes effect on the next frame. After that its button is hidden, and
        // pressing it leaves the car still on the start.
        Race.Instance.enabledControls.Remove(Race.Controls.LAUNCH);
        Engine.Step();

        Assert.False(Hud("HudParts/LAUNCH").activeSelf);
        Press("LAUNCH", true);
        Assert.True(Car("player").onStart);

        Race.Instance.enabledControls.Add(Race.Controls.LAUNCH);
        // The extra step after the press lets the HUD show the re-enabled LAUNCH button.
        Press("GAS", true);
        Engine.Step();
        Assert.True(Hud("HudParts/LAUNCH").activeSelf);
        Press("LAUNCH", true);
        Assert.True(Engine.RunUntil(() => Car("player").rpmInterpolator.GetActionGrade() == CarRpmInterpolator.ExtGrade.Perfect, 10f));
        Press("GEAR_UP", true);
        Assert.True(Hud("HudParts/Messages/perfectShiftMessage").GetComponent<Animation>().isPlaying);

        Engine.Wait(1f);
        // Each label holds one digit: labels 0, 3, 4 and 7 read as 3.47 s. The stats' race time
        // must be at most 0.05 s ahead of that and never behind it.
        Func<string, int> digit = name => int.Parse(Hud("HudParts/Time/raceTimeLabel/" + name).GetComponent<UILabel>().text);
        float shown = digit("secondsLblH") * 10 + digit("secondsLblL") + digit("centisecondsLblH") * 0.1f + digit("centisecondsLblL") * 0.01f;
        Assert.InRange(RaceStats.Instance.GetCarStats("player").raceTime - shown, 0f, 0.05f);

        // The car's one nitro charge: the button spends it and then hides its parts.
        Press("NITRO", true);
        Assert.True(Car("player").IsNitroChargeActive);
        // After 2.5 s the charge has run out and the button's collider is off.
        Engine.Wait(2.5f);
        Assert.False(Car("player").IsNitroChargeActive);
        Assert.False(Hud("HudParts/NITRO").GetComponent<Collider>().enabled);
    }

    [Fact]
    public void PauseStopsTheRaceAndResumeGoesOn()
    {
        LoadRace("Tutorial1");
        Assert.True(Engine.RunUntil(Stage<RaceStage>, 10f));
        // Two seconds in, the opponent is moving, so a position that stays put over 60 frames
        // shows the pause holds.
        Engine.Wait(2f);
        Click("HudParts/pauseBtn");
        float at = Car("opponent1").transform.position.z;

        Engine.Step(60);

        Assert.True(ScreenController.instance.IsTop<PauseScreen>());
        Assert.Equal(at, Car("opponent1").transform.position.z);
        // In this level's Tutorial scene the pause screen's exit button is disabled.
        Assert.False(Hud("PauseScreen/exitButton").GetComponent<UIButton>().isEnabled);
        Click("PauseScreen/resumeButton");
        Engine.Step(10);
        Assert.True(ScreenController.instance.IsTop<HudParts>());
        // Ten frames after resume the opponent has moved on.
        Assert.True(Car("opponent1").transform.position.z > at);
    }

    [Fact]
    public void LeavingAPausedLevelRaceLoadsTheGarageWithTimeRunning()
    {
        // Only the level's sceneName becomes "Drag", after the Tutorial scene has already loaded.
        // With that name the pause screen enables its exit button.
        LoadRace("Story1").sceneName = "Drag";
        Assert.True(Engine.RunUntil(Stage<RaceStage>, 10f));
        Click("HudParts/pauseBtn");
        Assert.True(Hud("PauseScreen/exitButton").GetComponent<UIButton>().isEnabled);

        Click("PauseScreen/exitButton");

        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Garage" && !LoadingScreen.loadingInProgress, 20f));
        // Leaving from the pause screen puts the time scale back to 1.
        Assert.Equal(1f, Time.timeScale);
    }

    // The launch lesson: only the gas while its tip is up, no launch in the countdown, and time stopped
    // at the start signal until the person launches; each tip counts as shown.
    [Fact]
    public void TheLaunchLessonLeadsThroughTheStartAndCountsItsTips()
    {
        LoadFirstTutorial();
        Assert.True(Engine.RunUntil(() => Tip() == MenuTips.TipType.LaunchButtonStart, 10f));
        // While the first tip is up, only GAS is enabled and one post-process effect is pushed.
        // Both change once the gas is pressed.
        Assert.Equal(new[] { Race.Controls.GAS }, Race.Instance.enabledControls.ToArray());
        Assert.Single(PostProcessor.instance.pushed);

        Press("GAS", true);
        Assert.True(Engine.RunUntil(() => Tip() == MenuTips.TipType.LaunchButtonCountDown, 2f));
        Assert.DoesNotContain(Race.Controls.LAUNCH, Race.Instance.enabledControls);
        Assert.Empty(PostProcessor.instance.pushed);

        Assert.True(Engine.RunUntil(Stage<RaceStage>, 5f));
        // The test expects the freeze, with the LaunchButtonPress tip, 0.6 s into the race stage.
        Engine.Wait(0.6f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(MenuTips.TipType.LaunchButtonPress, Tip());
        Press("LAUNCH", true);
        Engine.Step();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(ScreenController.instance.IsTop<HudParts>());
        foreach (var tip in new[] { "LaunchButtonStart", "LaunchButtonCountDown", "LaunchButtonPress" })
            Assert.Equal(1, Count(tip));
    }

    // Each launch tip shown twice: the lesson leaves the race alone.
    [Fact]
    public void TheLaunchTipsComeNoMoreOnceEachWasShownTwice()
    {
        // Each launch tip and WheelBurned listed twice skip both lessons. Listing tips also makes
        // this a quarter-mile race.
        LoadFirstTutorial("LaunchButtonStart", "LaunchButtonStart", "LaunchButtonCountDown", "LaunchButtonCountDown", "LaunchButtonPress", "LaunchButtonPress", "WheelBurned", "WheelBurned");
        Press("GAS", true);
        Assert.True(Engine.RunUntil(Stage<Countdown>, 10f));
        Engine.Step();
        // With the lesson skipped, LAUNCH is already enabled in the countdown.
        Assert.Contains(Race.Controls.LAUNCH, Race.Instance.enabledControls);
        Assert.True(Engine.RunUntil(Stage<RaceStage>, 5f));
        Engine.Wait(1f);

        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(MenuTips.TipType.LaunchButtonPress, Tip());
        Assert.Equal(2, Count("LaunchButtonPress"));
    }

    // The burnout lesson of a quarter-mile race: its tip at the welcome, and tyres warmed by the gas held
    // before the start count once.
    [Fact]
    public void TheBurnoutLessonCountsAStartWithWarmTyres()
    {
        // WheelBurned is left out, so the burnout lesson runs and shows its WheelHeating tip.
        LoadFirstTutorial("LaunchButtonStart", "LaunchButtonStart", "LaunchButtonCountDown", "LaunchButtonCountDown", "LaunchButtonPress", "LaunchButtonPress");
        Assert.True(Engine.RunUntil(() => Tip() == MenuTips.TipType.WheelHeating, 2f));
        Press("GAS", true);

        Assert.True(Engine.RunUntil(Stage<RaceStage>, 10f));
        Engine.Step();

        // Warm here means a wheelTerm of at least 0.5 one frame into the race stage.
        Assert.True(Car("player").GetComponent<FakeCarPhysic>().wheelTerm >= 0.5f);
        Assert.Equal(1, Count("WheelBurned"));
        Assert.NotEqual(MenuTips.TipType.WheelHeating, Tip());
    }

    // In a tournament, a launch race lost by a slower reaction than the opponent's shows its tip on the
    // result screen, which takes input again.
    [Fact]
    public void ASlowerReactionInALostTournamentRaceShowsTheReactionTip()
    {
        LoadFirstTutorial("LaunchButtonStart", "LaunchButtonStart", "LaunchButtonCountDown", "LaunchButtonCountDown", "LaunchButtonPress", "LaunchButtonPress", "WheelBurned", "WheelBurned");
        var tournament = new GameObject("Tournament");
        // A Tournament with its data on a new object, and freeRestart set to 1, makes this a
        // tournament race.
        tournament.AddComponent<Tournament>().tournamentData = tournament.AddComponent<TournamentData>();
        tournament.GetComponent<TournamentData>().freeRestart = 1;
        Assert.True(Engine.RunUntil(Stage<RaceStage>, 10f));
        // Waiting 1 s after the start before gas and launch makes the player react slower than the
        // opponent.
        Engine.Wait(1f);
        Press("GAS", true);
        Press("LAUNCH", true);

        Assert.Equal("YOU LOSE", Result());
        Assert.True(Engine.RunUntil(() => Tip() == MenuTips.TipType.ReactionTime, 2f));
        Assert.True(RaceStats.Instance.GetCarStats("player").reactionTime > RaceStats.Instance.GetCarStats("opponent1").reactionTime);
        Assert.True(Hud("ResultScreen").GetComponent<ScreenController.ScreenInput>().inputAccept);
    }
}
