/*
 * Converts a DateTimeOffset to whole seconds since the Unix epoch by dividing its UTC ticks into
 * seconds and subtracting the epoch offset.
 */
using System;

namespace UiPath.Orchestrator.Core.Extensions;

public static class DateTimeOffsetExtensions
{
    // UnixEpochSeconds number of seconds in the 1.1.1 - 1.1.1970 interval.
    private const long UnixEpochSeconds = 62135596800L;

    public static long ToUnixTimeSeconds(this DateTimeOffset offset)
    {
        return (offset.UtcDateTime.Ticks / TimeSpan.TicksPerSecond) - UnixEpochSeconds;
    }
}
