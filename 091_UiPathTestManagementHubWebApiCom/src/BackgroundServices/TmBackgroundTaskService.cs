/*
 * Background task service that starts only while the EnableBackgroundTasks setting is on.
 * Otherwise ServiceStartAsync returns false without calling the base start.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Services;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.WebApiCommon.BackgroundServices;

public sealed class TmBackgroundTaskService<T> : BackgroundTaskService<T>
    where T : class, IBackgroundTaskInfo, new()
{
    /// <summary>
    /// This is an options monitor, so the setting is read at each start attempt rather than once at
    /// construction.
    /// </summary>
    private readonly IOptionsMonitor<BasicConfiguration> _configuration;

    public TmBackgroundTaskService(
        IBackgroundTaskQueueStore<T> queueStore,
        IBackgroundTaskRunnerService<T> taskRunnerService,
        IBackgroundTaskServices services,
        IOptionsMonitor<BasicConfiguration> configuration)
        : base(queueStore.QueueConfig, queueStore, taskRunnerService, services)
    {
        _configuration = configuration;
    }

    protected override async Task<bool> ServiceStartAsync(CancellationToken ct = default)
    {
        if (!_configuration.CurrentValue.EnableBackgroundTasks)
        {
            return false;
        }

        return await base.ServiceStartAsync(ct);
    }
}
