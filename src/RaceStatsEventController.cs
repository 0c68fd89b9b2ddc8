/*
 * Turns a race's lifecycle into analytics events: OnRaceStart hooks the gear and nitro callbacks
 * and emits the start, and the first SetActive(true) after that reads the result (false start,
 * crash, or the win conditionals) and reports the finish plus a win or a loss. While the race runs
 * it records the launch grade, a grade for each gear change, the upshift count and the gear at the
 * latest nitro, and the loss report reads all of them. Flags on start, finish and loss let each
 * one go out at most once, so the "exit" pushed from OnDestroy counts only when no result was
 * pushed before it. Per-mode event ids come from GameEvents.modeEvents, indexed by mode, with
 * column 0 for finish and column 1 for win.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports race start, finish, win and loss to analytics; setting winEvt or exitEvt turns it into
/// tutorial mode with its own events.
/// </summary>
public class RaceStatsEventController : CarController {
    public GameEvents.Event winEvt = GameEvents.Event.Last;
    /// <summary>
    /// Pushed with the race time on every reported loss, whereas winEvt is used only in tutorial
    /// mode.
    /// </summary>
    public GameEvents.Event loseEvt = GameEvents.Event.Last;
    public GameEvents.Event exitEvt = GameEvents.Event.Last;
    /// <summary>
    /// Read only in tutorial wins, where it adds the upshift count to winEvt's parameters.
    /// </summary>
    public bool addShiftsNum = false;
    private bool raceStarted = false;
    private bool _startEmitted = false;
    /// <summary>
    /// When set, activation emits the start events before the race starts, and EmitStart's guard
    /// stops OnRaceStart from sending them again.
    /// </summary>
    private bool _emitOnActivate = false;
    private CarRpmInterpolator carRpm;
    /// <summary>
    /// Overwritten on each activation before the race starts, so it holds the grade from the last
    /// activation before OnRaceStart.
    /// </summary>
    private CarRpmInterpolator.ExtGrade launchGrade;
    /// <summary>
    /// One grade per gear change, in order, and never cleared; PushLoose reports only the first
    /// two.
    /// </summary>
    private List<CarRpmInterpolator.ExtGrade> gearSwitches =
        new List<CarRpmInterpolator.ExtGrade>();
    private int gearsUp = 0;
    /// <summary>
    /// Gear at the most recent nitro; 0 means nitro never fired in this race.
    /// </summary>
    private int nitroAt = 0;
    private bool nitroAvailable = false;
    /// <summary>
    /// finishPushed and loosePushed are one-shot guards; Awake resets them.
    /// </summary>
    private bool finishPushed = false;
    private bool loosePushed = false;

    public bool EmitOnActivate {
        get { return _emitOnActivate; }
        set { _emitOnActivate = value; }
    }

    /// <summary>
    /// Any non-Last win or exit event marks a tutorial race, which skips the mode-based finish and
    /// win events.
    /// </summary>
    bool tutorEvent {
        get { return winEvt != GameEvents.Event.Last || exitEvt != GameEvents.Event.Last; }
    }

    /// <summary>
    /// Deactivation after the race starts is the finish signal; activation is ignored if the state
    /// is unchanged.
    /// </summary>
    public override void SetActive(bool state) {
        if (state == isActive) {
            return;
        }
        base.SetActive(state);
        if (state && EmitOnActivate) {
            EmitStart();
        }

        // The launch grade is taken only while the race has not started yet.
        if (state && !raceStarted) {
            carRpm = car.rpmInterpolator;
            launchGrade = carRpm.GetActionGrade();
        }
        if (raceStarted) {
            // Once the race has started, switching on again is what reads the result and reports
            // it.
            if (state) {
                // Unsubscribes when reactivated after the race, so shifts and nitro stop counting.
                car.pelvaLix.onGearChange -= onGearChange;
                if (nitroAvailable) {
                    car.onNitro -= onNitro;
                }
                // False start is checked before crash, so a race that is both reports only "false
                // start".
                if(car.isFalseStart) {
                    PushFinish("false start");
                }
                else if (car.crashed) {
                    PushFinish("crash");
                }
                else {
                    WinConditionalController wc = dependency.DependencyInjectionExt.ResolveType<WinConditionalController>(this, string.Empty, false);
                    // A win pushes both the "win" finish and the win event; a loss pushes the
                    // "lose" finish and, once, the loss details.
                    bool win = wc.CheckWinConditionals();
                    PushFinish(win ? "win" : "lose");
                    if (win)
                        PushWin();
                    else if(!loosePushed)
                    {
                        loosePushed = true;
                        PushLoose();
                    }
                }
            }
        }
    }

    public override void OnRaceStart() {
        base.OnRaceStart();
        raceStarted = true;
        // The upshift count restarts here, but gearSwitches keeps any grades recorded before.
        gearsUp = 0;
        car.pelvaLix.onGearChange += onGearChange;
        // Nitro is hooked only when the upgrade data has at least one nitro; the same flag later
        // controls unsubscribing and the "not installed" report.
        nitroAvailable = GetComponent<CarUpgradeData>().nitroCount > 0;
        if (nitroAvailable) {
            car.onNitro += onNitro;
        }
        EmitStart();
    }

    /// <summary>
    /// Guarded by _startEmitted so start events go out only once, whether triggered on activation or on
    /// race start.
    /// </summary>
    void EmitStart() {
        if (_startEmitted) return;
        _startEmitted = true;
        // When the level has no sequence, neither the start event nor the career logs are sent,
        // but _startEmitted stays set.
        var we = Sequence();
        if(we) {
            GameEvents.Push(GameEvents.Event.RaceStartChapter, new string[] { "GameMode", we.mode.ToString(), "Chapter", we.chapter.ToString(),
            "Fuel", InfoCarData.instance.gasData.GetAmountInt().ToString()});
        }
        if (we)
        {
            // step is the career progress in this mode; with step 0, Division logs
            // "DivisionStartRace1".
            int step = Career.CurrentProgressI(we.mode);
            string action = string.Empty;
            switch (we.mode)
            {
                case LevelsSequence.RaceEventMode.Division:
                    {
                        // Division and StreetRaces log only their first race; Story logs every
                        // race with its chapter.
                        if (step == 0)
                        {
                            action = string.Format("DivisionStartRace{0}", step + 1);
                            NorviDexGameEvents.LogEvent(action, true);
                        }
                    }
                    break;
                case LevelsSequence.RaceEventMode.Story:
                    {
                        // For example, step 2 in chapter 3 logs "StoryStartRace3_Chapter3".
                        action = string.Format("StoryStartRace{0}_Chapter{1}", step + 1, Career.currentChapter);
                        NorviDexGameEvents.LogEvent(action, true);
                    }
                    break;
                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        if (step == 0)
                        {
                            action = string.Format("StreetRaceStartRace{0}", step + 1);
                            NorviDexGameEvents.LogEvent(action, true);
                        }
                    }
                    break;
            }
        }
    }

    void onNitro()
    {
        // Each nitro overwrites the gear, so only the latest use is reported.
        nitroAt = car.pelvaLix.gear;
    }

    void onGearChange(int change)
    {
        // Only upshifts from a forward gear count, but every change adds a grade to gearSwitches.
        if(car.pelvaLix.gear > 0 && change > 0)
        {
            gearsUp += change;
        }
        gearSwitches.Add(carRpm.GetActionGrade());
    }

    /// <summary>
    /// First call wins, so a later exit from OnDestroy does not report the race again.
    /// </summary>
    void PushFinish(string result) {
        if (finishPushed) {
            return;
        }
        finishPushed = true;


        // These career logs run before the tutorial check, so tutorial races send them as well.
        LevelsSequence we = Sequence();
        if (we)
        {
            int step = Career.CurrentProgressI(we.mode);
            string action = string.Empty;
            switch (we.mode)
            {
                case LevelsSequence.RaceEventMode.Division:
                    {
                        if (step == 0)
                        {
                            action = string.Format("DivisionFinishRace{0}", step + 1);
                            NorviDexGameEvents.LogEvent(action, true);
                        }
                    }
                    break;
                case LevelsSequence.RaceEventMode.Underground:
                    {
                        // Underground logs only the first tournament round, and only when a
                        // current tournament exists.
                        if (Tournament.current && Tournament.current.RoundPlayed() == 0)
                        {
                            action = "TournamentFinishRace1";
                            NorviDexGameEvents.LogEvent(action, true);
                        }
                    }
                    break;
                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        if (step == 0)
                        {
                            action = string.Format("StreetRaceFinishRace{0}", step + 1);
                            NorviDexGameEvents.LogEvent(action, true);
                        }
                    }
                    break;
            }
        }

        // Tutorial races send exitEvt with the result instead of the per-mode finish events.
        if (!tutorEvent) {
            _PushFinishCommon(result);
            return;
        }
        GameEvents.Push(exitEvt, new string[] { "Result", result});
    }

    void _PushWinCommon() {
        LevelsSequence we = Sequence();
        if (!we) {
            return;
        }

        // StoryBoss also tells Settings about the boss win before pushing its event.
        if (we.mode == LevelsSequence.RaceEventMode.StoryBoss) {
            Settings.Instance.OnBossWin();
            // StoryBoss uses its own parameters and stops here, before the shared Story branch.
            GameEvents.Push(GameEvents.modeEvents[(int)LevelsSequence.RaceEventMode.StoryBoss, 1], new string[] { "Chapter", Career.currentChapter.ToString(), "Car", car.carName });
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.Story ||
            we.mode == LevelsSequence.RaceEventMode.Division ||
            we.mode == LevelsSequence.RaceEventMode.ProStreet ||
            we.mode == LevelsSequence.RaceEventMode.OnlineLadder)
        {
            // Column 1 of modeEvents holds each mode's win event.
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 1], new string[] { "ChapterRace", Settings.Instance.levelData.name, "Car", car.carName });
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.StreetRaces) {
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 1], new string[] { "ChapterRace", Settings.Instance.levelData.name, "Type", StreetType()});
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.Underground)
        {
            // Underground picks a per-round win event from TournamentEvt and reports whether it is
            // a championship day.
            GameEvents.Push(TournamentEvt(true), new string[] {"Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(),
                "Car", car.carName, "Championship", Championship.IsChampionshipDay() ? "true" : "false" });
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            // The stage is reported one-based; for example stage 0 gives "1".
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 1], new string[] { "Chapter", Career.currentChapter.ToString(), "Stage", (DailyRaceController.stage+1).ToString(), "Car", car.carName });
        }
    }

    void _PushFinishCommon(string result) {
        LevelsSequence we = Sequence();
        if (!we) {
            return;
        }
        // Unlike wins, StoryBoss finishes share the Story branch and its parameters.
        if (we.mode == LevelsSequence.RaceEventMode.Story ||
            we.mode == LevelsSequence.RaceEventMode.Division ||
            we.mode == LevelsSequence.RaceEventMode.ProStreet ||
            we.mode == LevelsSequence.RaceEventMode.StoryBoss ||
            we.mode == LevelsSequence.RaceEventMode.OnlineLadder){
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 0], new string[] {"ChapterRace", Settings.Instance.levelData.name, "Result", result});
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.StreetRaces) {
            // StreetRaces adds the difficulty label from StreetType to the finish parameters.
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 0], new string[] { "ChapterRace", Settings.Instance.levelData.name, "Result", result, "Type", StreetType() });
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.Underground)
        {
            GameEvents.Push(TournamentEvt(false), new string[] {"Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(),
                "Result", result });
            // Any result other than "win", including "exit" or "crash", also logs an Underground
            // loss.
            if(result.CompareTo("win") != 0)
            {
                GameEvents.Push(GameEvents.Event.RaceLoseUnderground, new string[] { "Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(),
                    "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Car", car.carName, "Reson", result, "Championship", Championship.IsChampionshipDay() ? "true" : "false" });
            }
            return;
        }
        if (we.mode == LevelsSequence.RaceEventMode.DailyRaces)
        {
            GameEvents.Push(GameEvents.modeEvents[(int)we.mode, 0], new string[] { "Chapter", Career.currentChapter.ToString(), "Stage", (DailyRaceController.stage+1).ToString(), "Result", result, "Car", car.carName });
        }
    }

    void PushWin() {
        if (!tutorEvent) {
            _PushWinCommon();
            return;
        }
        // Race time comes from the stats entry for this car.
        var carStat = stats.GetCarStats(car);
        if (addShiftsNum) {
            GameEvents.Push(winEvt, new string[] { "Time", carStat.raceTime.ToString(), "Shift number", gearsUp.ToString() });
        }
        else {
            GameEvents.Push(winEvt, new string[] { "Time", carStat.raceTime.ToString() });
        }
    }

    /// <summary>
    /// Every mode-based method reads the sequence fresh from the current level data.
    /// </summary>
    private LevelsSequence Sequence() {
        return Settings.Instance.levelData.levelsSequence;
    }

    string StreetType() {
        // Any difficulty other than the three listed gives "none".
        switch (Settings.Instance.levelData.difficulty) {
            case LevelData.Difficulty.Easy: return "newbie";
            case LevelData.Difficulty.Medium: return "regular";
            case LevelData.Difficulty.Hard: return "elite";
        }
        return "none";
    }

    GameEvents.Event TournamentEvt(bool win) {
        // Win events are laid out one per round after the base event; for example round 3 gives
        // base + 2. Loss uses the base event only.
        return (GameEvents.Event)((int)(GameEvents.modeEvents[(int)LevelsSequence.RaceEventMode.Underground, win ? 1 : 0]) + (win ? Tournament.current.RoundPlayed() - 1 : 0));
    }

    public override void Awake() {
        // Clears the one-shot guards so a new instance can report a finish and a loss again.
        finishPushed = false;
        loosePushed = false;
    }

    /// <summary>
    /// Leaving the scene before the race finished is reported as "exit"; after a finish this is
    /// ignored.
    /// </summary>
    public override void OnDestroy() {
        PushFinish("exit");
    }

    private void PushLoose()
    {
        // Pushes two events: loseEvt with the race time, then RaceLoseBurnout or RaceLoseAi with
        // the detailed parameters.
        LevelData ld = Settings.Instance.levelData;
        var carStat = stats.GetCarStats(car);
        GameEvents.Push(loseEvt, new string[] { "Time", carStat.raceTime.ToString() });
        LevelsSequence we = Sequence();
        List<Tuple<string, string>> ps = new List<Tuple<string, string>>();
        // Missing sequence falls back to "unknown" mode and the career chapter.
        ps.Add(Tuple.Create("GameMode", we == null ? "unknown" : we.mode.ToString()));
        ps.Add(Tuple.Create("Chapter", we == null ? Career.currentChapter.ToString() : we.chapter.ToString()));
        // Positive when the player's time was longer than the level's base time for this race.
        ps.Add(Tuple.Create("AiTimeDifference", (carStat.raceTime - ld.CurrentRaceBaseTime()).ToString()));
        if (ld.raceType == LevelData.RaceType.BurnOut)
        {
            string burnout = "no";
            // wheelTerm is read from the FakeCarPhysic component on the car.
            float term = car.GetComponent<FakeCarPhysic>().wheelTerm;
            // Wheel term is bucketed into quarters; for example 0.3 gives "50%", and 0 or less
            // gives "no".
            if (Mathf.Epsilon < term)
            {
                if (term < 0.25f)
                {
                    burnout = "25%";
                } else if (term < 0.5f)
                {
                    burnout = "50%";
                } else if (term < 0.75f)
                {
                    burnout = "75%";
                } else {
                    burnout = "100%";
                }
            }
            ps.Add(Tuple.Create("Burnout ", burnout));
        } else
        {
            // Counts the opponents plus the player.
            ps.Add(Tuple.Create("Racers", (ld.opponentData.Count + 1).ToString()));
        }
        // Launch is the grade stored before the race started, so its value depends on when the car
        // was activated.
        ps.Add(Tuple.Create("Launch", launchGrade.ToString()));
        // Shift1 and Shift2 are the first two recorded gear changes; with fewer changes the
        // missing ones read "none".
        ps.Add(Tuple.Create("Shift1", gearSwitches.Count > 0 ? gearSwitches[0].ToString() : "none"));
        ps.Add(Tuple.Create("Shift2", gearSwitches.Count > 1 ? gearSwitches[1].ToString() : "none"));
        // Nitro gear is 0 when nitro was never fired, shown as "not used".
        ps.Add(Tuple.Create("Nitro", nitroAvailable == false ? "not installed"
                           : nitroAt > 0 ? "gear" + nitroAt.ToString() : "not used"));
        // Burnout races get their own loss event; all other race types report RaceLoseAi.
        GameEvents.Push(ld.raceType == LevelData.RaceType.BurnOut ? GameEvents.Event.RaceLoseBurnout
                       : GameEvents.Event.RaceLoseAi, ps);
    }
}
