/*
 * Digest schedules as value objects, each keyed by a cron expression.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.SharedKernel.ValueObjects;

namespace Notification.Common.Domain.ValueObjects;

[ExcludeFromCodeCoverage]
public class ScheduleType : EnumValueObject<ScheduleType>
{
    /// <summary>
    /// Six-field cron with seconds first: this fires at second 0 of every tenth minute. TwelveHrs
    /// runs at 00:00 and 12:00, and TwentyFourHrs runs at midnight.
    /// </summary>
    public static readonly ScheduleType TenMins = new ScheduleType("0 */10 * ? * *");
    public static readonly ScheduleType ThirtyMins = new ScheduleType("0 */30 * ? * *");
    public static readonly ScheduleType TwelveHrs = new ScheduleType("0 0 */12 ? * *");
    public static readonly ScheduleType TwentyFourHrs = new ScheduleType("0 0 0 * * ?");
    protected ScheduleType()
    {
    }

    public ScheduleType(string key) : base(key)
    {
    }
}
