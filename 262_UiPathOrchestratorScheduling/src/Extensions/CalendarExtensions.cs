/*
 * Converts between Quartz's HolidayCalendar and the core Calendar model in both directions. Each
 * conversion copies the time zone and every excluded date, so a calendar stored in Quartz can be
 * read back as the core type and the core type can be turned back into a Quartz calendar.
 */
using Quartz.Impl.Calendar;
using UiPath.Orchestrator.Core.Scheduling;

namespace UiPath.Orchestrator.Scheduling.Extensions
{
    internal static class CalendarExtensions
    {
        public static Core.Scheduling.Calendar ToCalendar(this HolidayCalendar calendar)
        {
            var result = new Core.Scheduling.Calendar
            {
                TimeZone = calendar.TimeZone
            };
            foreach (var date in calendar.ExcludedDates)
            {
                result.Dates.Add(date);
            }
            return result;
        }

        public static HolidayCalendar ToHolidayCalendar(this ICalendar calendar)
        {
            var result = new HolidayCalendar
            {
                TimeZone = calendar.TimeZone
            };
            foreach (var date in calendar.Dates)
            {
                result.AddExcludedDate(date);
            }
            return result;
        }
    }
}
