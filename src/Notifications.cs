public static class Notifications
{
    /// <summary>
    /// Seconds since 1970 by the clock the device user cannot set.
    /// </summary>
    public static float GetGlobalTime()
    {
        return (float)(UnbiasedTime.Instance.Now().ToMilisecondsTimestamp() / 1000.0);
    }

    /// <summary>
    /// Local notifications carry texts of the selected language; this platform shows none.
    /// </summary>
    public static void SetNotificationTranslations()
    {
    }
}
