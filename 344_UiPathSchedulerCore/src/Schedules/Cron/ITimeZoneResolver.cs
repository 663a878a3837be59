/*
 * Resolves a time zone identifier string to a TimeZoneInfo under the cron schedules namespace.
 */
using System;

namespace UiPath.Scheduler.Core.Schedules.Cron;

public interface ITimeZoneResolver
{
    TimeZoneInfo GetTimeZoneInfo(string timeZoneId);
}
