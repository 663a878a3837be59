/*
 * Reads, replaces and deletes holiday calendars held by the Quartz scheduler taken from the
 * injected configuration. Extension methods convert between Quartz's HolidayCalendar and the
 * application's Calendar. The time-zone update reuses the get and set methods, so each calendar is
 * read, changed in memory and then fully replaced in the store.
 */
using Quartz;
using Quartz.Impl.Calendar;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Extensions;

namespace UiPath.Orchestrator.Scheduling.Manager
{
    public class QuartzCalendarManager : IQuartzCalendarManager
    {
        private readonly IScheduler _scheduler;

        public QuartzCalendarManager(IUiPathAbpQuartzConfiguration quartzConfiguration)
        {
            _scheduler = quartzConfiguration.Scheduler;
        }

        public async Task<Calendar> GetHolidaysAsync(string quartzCalendarName)
        {
            // Returns null both when no calendar has that name and when the stored one is not a
            // HolidayCalendar, because the as cast yields null and the null-conditional then skips
            // the conversion.
            return (await _scheduler.GetCalendar(quartzCalendarName, UiCancellationTokenProvider.Current) as HolidayCalendar)?.ToCalendar();
        }

        public async Task<Calendar> SetHolidaysAsync(string quartzCalendarName, Calendar calendar)
        {
            // The two true flags make Quartz replace any calendar of the same name and update the
            // triggers that use it; the input calendar is returned as given.
            await _scheduler.AddCalendar(quartzCalendarName, calendar.ToHolidayCalendar(), true, true, UiCancellationTokenProvider.Current);
            return calendar;
        }

        public async Task<bool> DeleteCalendarAsync(string quartzCalendarName)
        {
            try
            {
                return await _scheduler.DeleteCalendar(quartzCalendarName, UiCancellationTokenProvider.Current);
            }
            catch (JobPersistenceException)
            {
                // Any persistence failure from the delete is reported as a calendar conflict with
                // the in-use message key.
                throw new BusinessConflictException(ErrorCode.CalendarConflict, "CannotDeleteCalendarWhenInUse");
            }
        }

        public async Task UpdateTimeZoneForCalendarsAsync(TimeZoneInfo timeZone, IEnumerable<string> quartzCalendarNames)
        {
            if (quartzCalendarNames == null)
            {
                return;
            }

            foreach (var quartzCalendarName in quartzCalendarNames)
            {
                var calendar = await GetHolidaysAsync(quartzCalendarName);
                // Names with no matching holiday calendar are skipped, not created.
                if (calendar == default)
                {
                    continue;
                }

                calendar.TimeZone = timeZone;
                await SetHolidaysAsync(quartzCalendarName, calendar);
            }
        }
    }
}
