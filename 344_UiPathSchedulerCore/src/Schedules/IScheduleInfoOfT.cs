/*
 * Adds a settable, typed tenant id to a schedule.
 */
namespace UiPath.Scheduler.Core.Schedules
{
    public interface IScheduleInfo<TTenantKey> : IScheduleInfo
    {
        TTenantKey TenantId { get; set; }
    }
}
