/*
 * Integer codes for digest intervals, converted to and from strings by EmailScheduleExtension.
 */
namespace Notification.Common.Domain.Models;

public enum ScheduleType
{
    TenMins = 0,
    ThirtyMins = 1,
    TwelveHrs = 2,
    TwentyFourHrs = 3
}
