using System.Threading.Tasks;

using UiPath.Scheduler.Core.Model;

namespace UiPath.Scheduler.Core.Abstractions;

public interface ISchedulerInterceptor
{
    /// <summary>
    /// Called for an execution time that was missed. The result of validation decides whether a
    /// computed next time is used.
    /// </summary>
    Task HandleMisfiredAsync(MisfireInfo misfireInfo);
    Task<ScheduledTimeValidationResult> ValidateNextScheduledTimeAsync(ScheduledTimeInfo scheduledTimeInfo);
}
