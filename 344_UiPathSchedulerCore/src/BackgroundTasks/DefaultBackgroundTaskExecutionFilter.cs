using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// The filter used when none is registered: the service is enabled, no tenant is held back and
/// every task may run.
/// </summary>
public class DefaultBackgroundTaskExecutionFilter : IBackgroundTaskExecutionFilter
{
    public static DefaultBackgroundTaskExecutionFilter Instance { get; } = new();

    public Task<bool> IsServiceEnabledAsync(BackgroundTaskServiceState serviceState) => Task.FromResult(true);

    public Task<IEnumerable<KeyValue>> GetTenantIdsDisabledForExecutionAsync(BackgroundTaskServiceState serviceState) =>
        Task.FromResult<IEnumerable<KeyValue>>(Array.Empty<KeyValue>());

    public Task<BackgroundTaskActionResult> CanExecuteTaskAsync(BackgroundTaskServiceState serviceState, IBackgroundTaskRuntimeInfo backgroundTask) =>
        Task.FromResult(BackgroundTaskActionResult.Execute);
}
