/*
 * Converts to Unix seconds by taking the whole seconds of the UTC ticks since year one and
 * subtracting the 1970 epoch offset.
 */
using System;

namespace UiPath.Core.Extensions
{
    public static class DateTimeOffsetExtensions
    {
        private const long UnixEpochSeconds = 62135596800;
        public static long ToUnixTimeSeconds(this DateTimeOffset offset) => (offset.UtcDateTime.Ticks / TimeSpan.TicksPerSecond) - UnixEpochSeconds;
    }
}
