/*
 * Exposes the current UTC time through one static property.
 */
using System;

namespace UiPath.Scheduler.Core
{
    internal static class SystemTime
    {
        public static DateTime UtcNow => DateTime.UtcNow;
    }
}
