/*
 * Keeps Redmine polling going by chaining scheduler runs. When a scheduler task reaches a final
 * status, the interceptor counts the tasks that share its correlation id, and if none remain it
 * enqueues another scheduler run two minutes later with the same arguments. Failures are sent to
 * telemetry and logged, not rethrown. Task starts need no handling.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl;

public class RedmineBackgroundTaskSchedulerServiceInterceptor : IBackgroundTaskInterceptor<RedmineBackgroundTask>
{
    private readonly IBackgroundTaskService<RedmineBackgroundTask> _taskService;
    private readonly ILogger<RedmineBackgroundTaskSchedulerServiceInterceptor> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public RedmineBackgroundTaskSchedulerServiceInterceptor(IBackgroundTaskService<RedmineBackgroundTask> taskService, ILogger<RedmineBackgroundTaskSchedulerServiceInterceptor> logger, IServiceScopeFactory serviceScopeFactory)
    {
        _taskService = taskService;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }
    public int OrderNo => 20;

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Only the scheduler handler in a final status triggers rescheduling; other handlers and
        // non-final states pass through untouched.
        if (executionContext.TaskInfo.HandlerType == "RedmineBackgroundTaskScheduler" && executionContext.IsTaskStatusFinal())
        {
            var args = (RedmineTaskSchedulerArgs)executionContext.Arguments;
            try
            {
                var taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(executionContext.TaskInfo.CorrelationId.Value, executionContext.CancellationToken);
                // Outstanding tasks under this correlation id mean a run is still pending, so
                // enqueuing here would start a second parallel chain.
                if (!taskStatus.HasNoTasks()) return;

                // For example, a completion at 10:00:00 UTC schedules the next run for 10:02:00.
                var nextSchedule = DateTime.UtcNow.AddSeconds(120);
                // Reusing the arguments, correlation id and retry limit keeps the new run in the
                // same polling chain.
                await _taskService.EnqueueAsync<RedmineBackgroundTaskSchedulerService>(args, new()
                {
                    CorrelationId = executionContext.TaskInfo.CorrelationId,
                    ScheduledTime = nextSchedule,
                    MaxRetries = executionContext.TaskInfo.MaxRetries,
                    Timeout = TimeSpan.FromSeconds(120)
                });
            }
            catch (Exception ex)
            {
                // Telemetry is resolved from a new scope, which the using disposes when the catch
                // block ends.
                using var scope = _serviceScopeFactory.CreateScope();
                var telemetryService = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
                telemetryService.TrackException(ex);
                _logger.LogError(ex, "Failed to initialized Redmine polling.");
            }
        }
    }
    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext) => Task.CompletedTask;
}
