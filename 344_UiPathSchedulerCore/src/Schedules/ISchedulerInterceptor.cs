using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Schedules.Model;

namespace UiPath.Scheduler.Core.Schedules;

/// <summary>
/// Hooks of a scheduler: told about missed execution times, and asked whether a computed next
/// time may be used.
/// </summary>
public interface ISchedulerInterceptor
{
    Task HandleMisfiredAsync(MisfireInfo misfireInfo, CancellationToken ct = default);

    Task<ScheduledTimeValidationResult> ValidateNextScheduledTimeAsync(ScheduledTimeInfo scheduledTimeInfo, CancellationToken ct = default);
}
