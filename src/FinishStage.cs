using System.Collections.Generic;
using dependency;

/// <summary>
/// Race stage after the run: the race is decided, the level's result goes into the profile and the
/// result screen shows it (a team race's total time); a tournament's also goes to the championship.
/// </summary>
public class FinishStage : StageBase
{
    void OnEnable()
    {
        bool win = this.ResolveType<WinConditionalController>(string.Empty).CheckWinConditionals();
        foreach (CarDragRace car in new List<CarDragRace>(RaceStats.Instance.Cars))
            car.SetControllersActive(true);

        LevelData level = Settings.Instance.levelData;
        if (level && !Race.IsTestRace())
            level.SaveResult(win);
        float time = Race.Instance.leg > 0 ? RaceStats.Instance.TotalTime(true) : RaceStats.Instance.GetRaceTime("player");
        ScreenController.instance.PushScreen<ResultScreen>().Show(win, time, win && level ? level.prize : 0f);
        if (Tournament.current)
            Tournament.current.OnRaceEnd(win);
    }
}
