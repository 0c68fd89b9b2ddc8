/// <summary>
/// The timers of TimerEventsContainer.
/// </summary>
public enum TimerEvents
{
    DailyRace,
    OnlineLadder,
    IronCrate,
    PlatinumCrate,
    Workshop
}
