using System;
using System.Collections.Generic;

namespace UiPath.Scheduler.Core.Schedules.Cron;

/// <summary>
/// Finds the time zone of a cron configuration: the custom resolvers are asked first, in order,
/// then the system's time zones.
/// </summary>
public static class TimeZoneUtil
{
    public static TimeZoneInfo FindTimeZoneById(string timeZoneId, IEnumerable<ITimeZoneResolver> customResolvers = null)
    {
        foreach (var resolver in customResolvers ?? Array.Empty<ITimeZoneResolver>())
        {
            var timeZone = resolver.GetTimeZoneInfo(timeZoneId);
            if (timeZone != null)
            {
                return timeZone;
            }
        }

        return Quartz.Util.TimeZoneUtil.FindTimeZoneById(timeZoneId);
    }
}
