/// <summary>
/// The daily races: the stage of today's race being run.
/// </summary>
public static class DailyRaceController
{
    public static int stage;
}
