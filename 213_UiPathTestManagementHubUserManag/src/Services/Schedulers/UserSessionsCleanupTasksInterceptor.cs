/*
 * Keeps user-session cleanup running on a schedule by queuing the next cleanup task each time one
 * finishes. The interceptor gets start and completion callbacks from the background task system.
 * Start callbacks do nothing. On completion, if cleanup is enabled and the finished task is a
 * "UserSessionsCleanup" task in a final state, it queues a new one. The new task keeps the same
 * arguments, correlation id, retry limit and timeout, and is scheduled ScheduleInterval seconds
 * later.
 */
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.UserManagement.Services.Schedulers;

public class UserSessionsCleanupTasksInterceptor : IBackgroundTaskInterceptor<CoreBackgroundTask>
{
    private readonly IBackgroundTaskService<CoreBackgroundTask> _taskService;
    private readonly IOptions<UserSessionsCleanupConfigs> _configuration;

    public UserSessionsCleanupTasksInterceptor(IBackgroundTaskService<CoreBackgroundTask> taskService, IOptions<UserSessionsCleanupConfigs> configuration)
    {
        _taskService = taskService;
        _configuration = configuration;
    }

    public int OrderNo => 5;

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Turning the setting off ends the chain after the current run, because no next task is
        // queued.
        if (!_configuration.Value.Enabled)
        {
            return;
        }
        // Non-final completions are skipped, so only a finished run queues the next task.
        if (executionContext.TaskInfo.HandlerType == "UserSessionsCleanup" && executionContext.IsTaskStatusFinal())
        {
            var args = (UserSessionsCleanupBackgroundTaskArgs)executionContext.Arguments;
            // An interval of 300 schedules the next run five minutes after this completion.
            var nextSchedule = DateTime.UtcNow.AddSeconds(_configuration.Value.ScheduleInterval);
            var userSessionsCleanupBackgroundTaskArgs = args;
            var options = new BackgroundTaskOptions
            {
                CorrelationId = executionContext.TaskInfo.CorrelationId,
                ScheduledTime = nextSchedule,
                MaxRetries = executionContext.TaskInfo.MaxRetries,
                Timeout = executionContext.TaskInfo.TimeoutSeconds is not null ? TimeSpan.FromSeconds((double)executionContext.TaskInfo.TimeoutSeconds) : null
            };
            // The task is queued with no cancellation token.
            await _taskService.EnqueueAsync<UserSessionsCleanupBackgroundTaskHandler>(userSessionsCleanupBackgroundTaskArgs, options, default);
        }
    }

    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        return Task.CompletedTask;
    }
}
