using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Schedules;

/// <summary>
/// Marks a scheduler; schedulers implement the generic form below.
/// </summary>
public interface IScheduler
{
}

public interface IScheduler<T> : IScheduler
{
    /// <summary>
    /// Typed counterpart that receives configuration already converted to T.
    /// </summary>
    Task<ScheduledBackgroundTaskOptions> GetNextExecutionOptionsAsync(IScheduleInfo schedule, T configuration, ScheduleArgs scheduleArgs, CancellationToken ct = default);
}
