using dependency;

/// <summary>
/// Race stage after the run: the race is decided, the level's result goes into the profile and the
/// result screen shows it; a tournament's also goes to the championship.
/// </summary>
public class FinishStage : StageBase
{
    void OnEnable()
    {
        bool win = this.ResolveType<WinConditionalController>(string.Empty).CheckWinConditionals();
        foreach (CarDragRace car in Race.Instance.cars.ToArray())
            car.SetControllersActive(true);

        LevelData level = Settings.Instance.levelData;
        if (level && !Race.IsTestRace())
            level.SaveResult(win);
        ScreenController.instance.PushScreen<ResultScreen>().Show(win, RaceStats.Instance.GetRaceTime("player"), win && level ? level.prize : 0f);
        if (Tournament.current)
            Tournament.current.OnRaceEnd(win);
    }
}
