/*
 * Two asynchronous hooks: one receives misfire details, and the other checks a next scheduled time
 * and returns a validation result.
 */
using System.Threading;
using System.Threading.Tasks;

using UiPath.Scheduler.Core.Schedules.Model;

namespace UiPath.Scheduler.Core.Schedules;

public interface ISchedulerInterceptor
{
    Task HandleMisfiredAsync(MisfireInfo misfireInfo, CancellationToken ct = default);
    Task<ScheduledTimeValidationResult> ValidateNextScheduledTimeAsync(ScheduledTimeInfo scheduledTimeInfo, CancellationToken ct = default);
}
