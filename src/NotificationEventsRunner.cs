/// <summary>
/// Starts what the game's timed events bring.
/// </summary>
public static class NotificationEventsRunner
{
    /// <summary>
    /// The daily race has been activated: its race starts from the first stage, and its day timer
    /// runs from now.
    /// </summary>
    public static void CheckDailyActivation()
    {
        DailyRaceController.stage = 0;
        TimerEventsContainer.Get(TimerEvents.DailyRace).PreemptiveCheck();
    }
}
