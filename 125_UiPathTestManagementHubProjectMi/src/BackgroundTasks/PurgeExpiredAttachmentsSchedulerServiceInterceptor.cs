/*
 * Makes the expired-attachment purge recurring. After any background task completes, it checks
 * whether the task came from PurgeExpiredAttachmentsSchedulerService and has reached a final
 * status. If both hold, it enqueues a fresh run of that handler, scheduled a configured number of
 * seconds after now in UTC. The new run reuses the finished task's correlation id and retry limit
 * and takes its timeout from configuration. The start hook does nothing.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

public class PurgeExpiredAttachmentsSchedulerServiceInterceptor : IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>
{
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _taskService;
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;
    private readonly ILogger<PurgeExpiredAttachmentsSchedulerServiceInterceptor> _logger;
    private readonly string _interceptorName = nameof(PurgeExpiredAttachmentsSchedulerServiceInterceptor);

    public PurgeExpiredAttachmentsSchedulerServiceInterceptor(
        IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
        ILogger<PurgeExpiredAttachmentsSchedulerServiceInterceptor> logger)
    {
        _taskService = taskService;
        // Configuration is read once here, so the reschedule delay and timeout stay fixed for this
        // instance's lifetime.
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
        _logger = logger;
    }

    public int OrderNo => 5; 

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        _logger.LogInformation("{InterceptorName} started.", _interceptorName);

        // Completions of other handlers also pass through here and only produce the start and
        // finish log lines. A matching run that has not reached a final status enqueues nothing.
        if (executionContext.TaskInfo.HandlerType == PurgeExpiredAttachmentsSchedulerService.HandlerName
           && executionContext.IsTaskStatusFinal())
        {
            // reschedule the next run
            DateTime nextSchedule = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.PurgeExpiredAttachmentsServiceRescheduleDurationInSeconds);

            // For example, with a reschedule duration of 3600 the next run is due one hour after
            // this completion. The enqueue is not tied to any cancellation token.
            await _taskService.EnqueueAsync<PurgeExpiredAttachmentsSchedulerService>(
                new PurgeExpiredAttachmentsSchedulerServiceTaskArgs(),
                new BackgroundTaskOptions
                {
                    CorrelationId = executionContext.TaskInfo.CorrelationId,
                    ScheduledTime = nextSchedule,
                    MaxRetries = executionContext.TaskInfo.MaxRetries,
                    Timeout = TimeSpan.FromSeconds(_projectMigrationConfiguration.PurgeExpiredAttachmentsServiceTimeoutInSeconds),
                },
                CancellationToken.None);

            _logger.LogInformation("{InterceptorName} queued {TaskName} task.", _interceptorName, nameof(PurgeExpiredAttachmentsSchedulerService));
        }

        _logger.LogInformation("{InterceptorName} finished.", _interceptorName);
    }

    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        return Task.CompletedTask;
    }
}
