/*
 * Converts in both directions between the string form of the schedule value object and the integer
 * code of the Models.ScheduleType enum.
 */
using Notification.Common.Domain.Models;
using Notification.Common.Domain.ValueObjects;
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.EmailSchedule;

[ExcludeFromCodeCoverage]
public static class EmailScheduleExtension
{
    /// <summary>
    /// A chain of conditionals: first TenMins is picked, or TwelveHrs as the default, then
    /// TwentyFourHrs or ThirtyMins can override it. An unmatched or null string yields 2
    /// (TwelveHrs).
    /// </summary>
    public static int ToScheduleTypeEnum(this string digestSchedule)
    {
        var scheduleType = digestSchedule == ValueObjects.ScheduleType.TenMins.ToString() ? Models.ScheduleType.TenMins : Models.ScheduleType.TwelveHrs;
        scheduleType = digestSchedule == ValueObjects.ScheduleType.TwentyFourHrs.ToString() ? Models.ScheduleType.TwentyFourHrs : scheduleType;
        return digestSchedule == ValueObjects.ScheduleType.ThirtyMins.ToString() ? (int)Models.ScheduleType.ThirtyMins : (int)scheduleType;
    }

    /// <summary>
    /// Mirrors the method above. For example, 3 gives the TwentyFourHrs string, while an unknown
    /// number such as 7 or -1 falls back to the TwelveHrs string.
    /// </summary>
    public static string ToScheduleTypeCron(this int digestSchedule)
    {
        var scheduleType = digestSchedule == (int)Models.ScheduleType.TenMins ? ValueObjects.ScheduleType.TenMins.ToString() : ValueObjects.ScheduleType.TwelveHrs.ToString();
        scheduleType = digestSchedule == (int)Models.ScheduleType.TwentyFourHrs ? ValueObjects.ScheduleType.TwentyFourHrs.ToString() : scheduleType;
        return digestSchedule == (int)Models.ScheduleType.ThirtyMins ? ValueObjects.ScheduleType.ThirtyMins.ToString() : scheduleType;
    }
}
