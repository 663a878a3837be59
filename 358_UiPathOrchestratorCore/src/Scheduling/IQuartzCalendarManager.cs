/*
 * Reads, writes and deletes holiday calendars stored under Quartz calendar names, and moves a set
 * of those calendars to a new time zone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Scheduling
{
    public interface IQuartzCalendarManager
    {
        Task<Calendar> GetHolidaysAsync(string quartzCalendarName);

        Task<Calendar> SetHolidaysAsync(string quartzCalendarName, Calendar calendar);

        Task<bool> DeleteCalendarAsync(string quartzCalendarName);
        Task UpdateTimeZoneForCalendarsAsync(TimeZoneInfo timeZone, IEnumerable<string> quartzCalendarNames);
    }
}
