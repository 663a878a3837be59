/*
 * Lets a host gate execution by service state: whether the service runs at all, which tenants are
 * excluded, and whether a given task may run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskExecutionFilter
    {
        Task<bool> IsServiceEnabledAsync(BackgroundTaskServiceState serviceState);
        Task<IEnumerable<KeyValue>> GetTenantIdsDisabledForExecutionAsync(BackgroundTaskServiceState serviceState);
        Task<BackgroundTaskActionResult> CanExecuteTaskAsync(BackgroundTaskServiceState serviceState, IBackgroundTaskRuntimeInfo backgroundTask);
    }
}
