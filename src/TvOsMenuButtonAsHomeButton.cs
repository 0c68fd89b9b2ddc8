/// <summary>
/// Whether the TV remote's menu button may leave the game for the home screen.
/// </summary>
public static class TvOsMenuButtonAsHomeButton
{
    public static bool allowExit { get; private set; }

    public static void AllowExit(bool allow)
    {
        allowExit = allow;
    }

    public static void ResetAllowExit(bool reset)
    {
        if (reset)
            allowExit = false;
    }
}
