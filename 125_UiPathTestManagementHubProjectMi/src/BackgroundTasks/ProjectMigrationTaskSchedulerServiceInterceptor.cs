/*
 * Keeps the project migration scheduler recurring. When a task run by the scheduler handler
 * reaches a final status, a new scheduler task is enqueued a configured number of seconds later.
 * The new task reuses the finished task's correlation id and MaxRetries, so the initializer's
 * correlation id check finds it as an existing task. Task start is ignored.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

public class ProjectMigrationTaskSchedulerServiceInterceptor : IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>
{
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _taskService;
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;
    private readonly ILogger<ProjectMigrationTaskSchedulerServiceInterceptor> _logger;
    private readonly string _interceptorName = nameof(ProjectMigrationTaskSchedulerServiceInterceptor);

    public ProjectMigrationTaskSchedulerServiceInterceptor(IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
                                IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
                                ILogger<ProjectMigrationTaskSchedulerServiceInterceptor> logger)
    {
        _taskService = taskService;
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
        _logger = logger;
    }

    public int OrderNo => 5;

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        _logger.LogInformation("{InterceptorName} started.", _interceptorName);
        // Both conditions must hold. Tasks from other handlers, and tasks whose status is not
        // final, produce only the start and finish log lines.
        if (executionContext.TaskInfo.HandlerType == ProjectMigrationTaskSchedulerService.HandlerName && executionContext.IsTaskStatusFinal())
        {
            // Example: with MigrationServiceRescheduleDurationInSeconds at 60, a scheduler run
            // that completes at 12:00:00 queues the next run for 12:01:00.
            var nextSchedule = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.MigrationServiceRescheduleDurationInSeconds);
            // No cancellation token is passed, and there is no existence check here. Each call for
            // a final scheduler run enqueues one follow-up task.
            await _taskService.EnqueueAsync<ProjectMigrationTaskSchedulerService>(new ProjectMigrationSchedulerServiceTaskArgs(), new BackgroundTaskOptions
            {
                CorrelationId = executionContext.TaskInfo.CorrelationId,
                ScheduledTime = nextSchedule,
                MaxRetries = executionContext.TaskInfo.MaxRetries,
                Timeout = TimeSpan.FromSeconds(_projectMigrationConfiguration.MigrationServiceTimeoutInSeconds)
            });
            _logger.LogInformation("{InterceptorName} queued {TaskName} task.", _interceptorName, ProjectMigrationTaskSchedulerService.HandlerName);
        }
        _logger.LogInformation("{InterceptorName} finished.", _interceptorName);
    }

    /// <summary>
    /// Returns an already completed task, so nothing happens when a task starts.
    /// </summary>
    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext) => Task.CompletedTask;
}
