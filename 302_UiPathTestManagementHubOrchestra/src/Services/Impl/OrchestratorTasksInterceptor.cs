/*
 * Keeps two polling background tasks running by re-enqueueing each one after it finishes. When a
 * task reaches a final status, polling is enabled and its handler type is in the reschedule list,
 * a new task is queued with the same handler, arguments and correlation id. It is scheduled
 * PollingInterval seconds later, with the configured retry count and timeout. A faulted run caused
 * by an authentication exception ends the chain instead. Task start needs no handling.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.ApiClients;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class OrchestratorTasksInterceptor : IBackgroundTaskInterceptor<OrchestratorBackgroundTask>
{
    private readonly IBackgroundTaskService<OrchestratorBackgroundTask> _taskService;
    private readonly OrchestratorConfiguration _configuration;
    private readonly ILogger<OrchestratorTasksInterceptor> _logger;
    /// <summary>
    /// Handler types are matched by exact string equality, so any other handler is never
    /// rescheduled here.
    /// </summary>
    private static readonly string[] _rescheduleHandlersList = [
        "OrchestratorTestSetsPolling",
        "OrchestratorTestSetExecutionsPolling"
    ];
    public OrchestratorTasksInterceptor(IBackgroundTaskService<OrchestratorBackgroundTask> taskService, IOptions<OrchestratorConfiguration> configuration, ILogger<OrchestratorTasksInterceptor> logger)
    {
        _taskService = taskService;
        _configuration = configuration?.Value;
        _logger = logger;
    }

    public int OrderNo => 0;

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        // Non-final statuses and unlisted handlers return early, so each finished run enqueues at
        // most one follow-up.
        if (!_configuration.PollingEnabled || !executionContext.IsTaskStatusFinal() || !_rescheduleHandlersList.Any(h => h == executionContext.TaskInfo.HandlerType))
        {
            return;
        }
        int addedInterval = _configuration.PollingInterval;
        // Returning without enqueueing ends the polling chain for this handler, because the next
        // run is only ever created here.
        if(executionContext.ResultStatus == TaskResultStatus.Faulted && executionContext.Result.Exception.IsAuthenticationException())
        {
            _logger.LogInformation(executionContext.Result.Exception, "Skipping further orchestrator scheduling because of Orchestrator authentication exception.");
            return;
        }
        // For example, a PollingInterval of 30 schedules the next run 30 seconds after completion.
        var scheduledTime = DateTime.UtcNow.AddSeconds(addedInterval);
        await _taskService.EnqueueAsync(
            executionContext.TaskInfo.HandlerType!,
            executionContext.Arguments,
            new BackgroundTaskOptions
            {
                CorrelationId = executionContext.TaskInfo.CorrelationId,
                ScheduledTime = scheduledTime,
                MaxRetries =_configuration.PollingMaxRetries,
                Timeout = TimeSpan.FromSeconds(_configuration.PollingTimeoutInSeconds)
            });
    }

    /// <summary>
    /// No work is needed at start, so an already completed task is returned.
    /// </summary>
    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
        return Task.CompletedTask;
    }
}
