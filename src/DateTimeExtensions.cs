using System;

public static class DateTimeExtensions
{
    private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC; a local time is converted to UTC first.
    /// </summary>
    public static long ToMilisecondsTimestamp(this DateTime dateTime)
    {
        return (long)(dateTime.ToUniversalTime() - unixEpoch).TotalMilliseconds;
    }

    /// <summary>
    /// Seconds since 1970-01-01 UTC; a local time is converted to UTC first.
    /// </summary>
    public static long ToUnixTimestamp(this DateTime dateTime)
    {
        return (long)(dateTime.ToUniversalTime() - unixEpoch).TotalSeconds;
    }
}
