/*
 * Makes the temp-data purge sweep recurring. When a task of PurgeTempDataSchedulerService reaches
 * a final status, it enqueues the next run of that service with fresh arguments. The next run is
 * due PurgeServiceRescheduleDurationInSeconds after now in UTC. It keeps the finished task's
 * correlation id and retry limit and takes its timeout from PurgeTempDataServiceTimeoutInSeconds.
 * Completions of other handlers only produce the start and finish log lines, and the start hook
 * does nothing.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

public class PurgeTempDataSchedulerServiceInterceptor : IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>
{
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _taskService;
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;
    private readonly ILogger<PurgeTempDataSchedulerServiceInterceptor> _logger;
    private readonly string _interceptorName = nameof(PurgeTempDataSchedulerServiceInterceptor);

    public PurgeTempDataSchedulerServiceInterceptor(
        IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
        ILogger<PurgeTempDataSchedulerServiceInterceptor> logger)
    {
        _taskService = taskService;
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
        _logger = logger;
    }

    public int OrderNo => 5; 

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        _logger.LogInformation("{InterceptorName} started.", _interceptorName);

        // Both interceptors in this folder see the same completions, and the handler-name check
        // keeps each one rescheduling only its own service.
        if (executionContext.TaskInfo.HandlerType == PurgeTempDataSchedulerService.HandlerName
           && executionContext.IsTaskStatusFinal())
        {
            // reschedule the next run
            DateTime nextSchedule = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.PurgeServiceRescheduleDurationInSeconds);

            // For example, with PurgeServiceRescheduleDurationInSeconds of 86400, a run finishing
            // at 02:00 UTC enqueues the next run for 02:00 UTC the following day. Reusing the
            // correlation id keeps every run of the chain under the same id.
            await _taskService.EnqueueAsync<PurgeTempDataSchedulerService>(
                new PurgeTempDataSchedulerServiceTaskArgs(), 
                new BackgroundTaskOptions 
                { 
                    CorrelationId = executionContext.TaskInfo.CorrelationId,
                    ScheduledTime = nextSchedule,
                    MaxRetries = executionContext.TaskInfo.MaxRetries,
                    Timeout = TimeSpan.FromSeconds(_projectMigrationConfiguration.PurgeTempDataServiceTimeoutInSeconds),
                }, 
                CancellationToken.None);

            _logger.LogInformation("{InterceptorName} queued {TaskName} task.", _interceptorName, nameof(PurgeTempDataSchedulerService));
        }

        _logger.LogInformation("{InterceptorName} finished.", _interceptorName);
    }

    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        return Task.CompletedTask;
    }
}
