/*
 * Models a holiday calendar as a list of excluded dates plus the time zone they are read in.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Scheduling
{
    /// <summary>
    /// A holiday calendar: the days it excludes, read in its time zone.
    /// </summary>
    public interface ICalendar
    {
        IList<DateTime> Dates { get; }

        TimeZoneInfo TimeZone { get; set; }
    }

    public class Calendar : ICalendar
    {
        public IList<DateTime> Dates { get; private set; } = new List<DateTime>();

        public Calendar(TimeZoneInfo timeZone = null, IList<DateTime> dates = null)
        {
            // A null zone falls back to UTC.
            TimeZone = timeZone ?? TimeZoneInfo.Utc;

            // Dates are copied into the calendar's own list, so later changes to the caller's list
            // do not affect it. A null argument leaves the list empty.
            if (dates != null)
            {
                foreach (var date in dates)
                {
                    Dates.Add(date);
                }
            }
        }

        public TimeZoneInfo TimeZone { get; set; }
    }
}
