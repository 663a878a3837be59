using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.AISolutions.BackgroundTasks;

/// <summary>
/// Queues the first purge run at startup when none is queued under the purge's correlation id;
/// from then on the purge interceptor queues each next run.
/// </summary>
public class AISolutionsTaskInitializer : IBackgroundTaskInitializer
{
    private readonly IBackgroundTaskService<AISolutionsBackgroundTask> _taskService;
    private readonly AISolutionsConfiguration _configuration;

    public AISolutionsTaskInitializer(IBackgroundTaskService<AISolutionsBackgroundTask> taskService, IOptions<AISolutionsConfiguration> configuration)
    {
        _taskService = taskService;
        _configuration = configuration.Value;
    }

    public async Task InitializeAsync(CancellationToken ct)
    {
        var tasks = await _taskService.GetTaskCountByCorrelationIdAsync(PurgeExpiredActivitiesTaskHandler.BackgroundTaskCorrelationId, ct);
        if (tasks.HasNoTasks())
        {
            await _taskService.EnqueueAsync<PurgeExpiredActivitiesTaskHandler>(new PurgeExpiredActivitiesTaskArgs(), new BackgroundTaskOptions
            {
                ScheduledTime = DateTime.UtcNow.AddSeconds(_configuration.PurgeExpiredActivitiesScheduleDurationInSeconds),
                CorrelationId = PurgeExpiredActivitiesTaskHandler.BackgroundTaskCorrelationId,
                MaxRetries = 0,
                Timeout = TimeSpan.FromSeconds(_configuration.PurgeExpiredActivitiesTimeoutDurationInSeconds)
            }, ct);
        }
    }
}
