using System;

public static class DoubleExtensions
{
    private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A stamp in seconds since 1970-01-01 UTC; one too large for a date throws ArgumentOutOfRangeException.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        return unixEpoch.AddSeconds(unixTimeStamp);
    }

    /// <summary>
    /// A stamp in milliseconds since 1970-01-01 UTC, as Java gives it.
    /// </summary>
    public static DateTime JavaTimeStampToDateTime(double javaTimeStamp)
    {
        return unixEpoch.AddMilliseconds(javaTimeStamp);
    }
}
