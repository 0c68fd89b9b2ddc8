using System;

public static class DoubleExtensions
{
    private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// A Java time stamp (milliseconds since 1970-01-01 UTC) as local time.
    /// </summary>
    public static DateTime JavaTimeStampToDateTime(double javaTimeStamp)
    {
        return unixEpoch.AddMilliseconds(javaTimeStamp).ToLocalTime();
    }
}
