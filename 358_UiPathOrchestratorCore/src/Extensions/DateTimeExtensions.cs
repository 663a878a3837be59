using System;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The time floored to a whole number of ticks (for example TimeSpan.TicksPerMinute * 10
        /// gives the ten-minute boundary at or before it), keeping its kind.
        /// </summary>
        public static DateTime Truncate(this DateTime dateTime, long ticks)
        {
            return ticks <= 0 ? dateTime : new DateTime(dateTime.Ticks - dateTime.Ticks % ticks, dateTime.Kind);
        }
    }
}
