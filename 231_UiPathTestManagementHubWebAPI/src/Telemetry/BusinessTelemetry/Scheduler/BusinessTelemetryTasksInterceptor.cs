using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.BusinessTelemetry.Scheduler;

public class BusinessTelemetryTasksInterceptor : IBackgroundTaskInterceptor<CoreBackgroundTask>
{
    private readonly IBackgroundTaskService<CoreBackgroundTask> _taskService;
    private readonly IOptions<TmhTelemetryConfiguration> _configuration;

    public BusinessTelemetryTasksInterceptor(IBackgroundTaskService<CoreBackgroundTask> taskService, IOptions<TmhTelemetryConfiguration> configuration)
    {
        _taskService = taskService;
        _configuration = configuration;
    }

    public int OrderNo => 0;

    // once the task termines the execution, a new task is being created to be run in the future, either in 1 minute,
    // in case the last executed task's metric is before the current day, or at 00:00 the next day, otherwise.
    // the logic of checking the metrics for the last day is keeping the logic unchanged, and allows running the gathering only once a day.
    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        if (!_configuration.Value.BusinessTelemetryEnabled) return;

        // Reacts only to a final status, so the next day's task is enqueued once per finished run,
        // whether it succeeded or failed.
        if (executionContext.TaskInfo.HandlerType == BusinessTelemetryBackgroundTaskHandler.HandlerName && executionContext.IsTaskStatusFinal())
        {
            var args = (BusinessTelemetryBackgroundTaskArgs)executionContext.Arguments;
            var lastExecutedMetricsDate = args.MetricsDate;
            // Catch-up rule: if the finished date is before today (UTC), the next day runs one
            // minute from now; otherwise it waits for next UTC midnight. E.g. if MetricsDate is
            // three days back, the backlog drains at about one day per minute.
            var nextSchedule = lastExecutedMetricsDate < DateTime.UtcNow.Date ? DateTime.UtcNow.AddMinutes(1) : DateTime.UtcNow.Date.AddDays(1);

            await _taskService.EnqueueAsync<BusinessTelemetryBackgroundTaskHandler>(new BusinessTelemetryBackgroundTaskArgs
                {
                    MetricsDate = lastExecutedMetricsDate.AddDays(1)
                },
                new BackgroundTaskOptions
                {
                    CorrelationId = executionContext.TaskInfo.CorrelationId,
                    ScheduledTime = nextSchedule,
                    Timeout = executionContext.TaskInfo.TimeoutSeconds is null
                        ? null
                        : TimeSpan.FromSeconds(executionContext.TaskInfo.TimeoutSeconds.Value),
                    MaxRetries = executionContext.TaskInfo.MaxRetries
                });
        }
    }

    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        return Task.CompletedTask;
    }
}
