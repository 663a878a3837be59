/*
 * Keeps the purge task running on a schedule: after any AISolutions background task completes, it
 * checks whether the task was the purge handler and its status is final, and if so enqueues the
 * next purge run. The delay and timeout come from configuration, while the correlation id and max
 * retries are copied from the finished task. Each finished run therefore queues its successor,
 * forming a repeating chain.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.AISolutions.BackgroundTasks;

public class PurgeExpiredActivitiesTaskInterceptor : IBackgroundTaskInterceptor<AISolutionsBackgroundTask>
{
    public const string InterceptorName = "PurgeExpiredActivitiesTaskInterceptor";
    private readonly ILogger<PurgeExpiredActivitiesTaskInterceptor> _logger;
    private readonly IBackgroundTaskService<AISolutionsBackgroundTask> _bgTaskService;
    private readonly AISolutionsConfiguration _configuration;

    /// <summary>
    /// Initializes a new instance of the <see cref="PurgeExpiredActivitiesTaskInterceptor"/> class.
    /// </summary>
    public PurgeExpiredActivitiesTaskInterceptor(
        ILogger<PurgeExpiredActivitiesTaskInterceptor> logger, IBackgroundTaskService<AISolutionsBackgroundTask> bgTaskService, IOptions<AISolutionsConfiguration> configuration)
    {
        _logger = logger;
        _bgTaskService = bgTaskService;
        _configuration = configuration.Value;
    }

    /// <inheritdoc />
    public int OrderNo => 5;

    /// <inheritdoc />
    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext) => Task.CompletedTask;

    /// <inheritdoc />
    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        _logger.LogInformation($"{nameof(PurgeExpiredActivitiesTaskInterceptor)} started.");
        // Every other handler type, and a purge task whose status is not yet final, only produce
        // the start and finish log lines.
        if (executionContext.TaskInfo.HandlerType == PurgeExpiredActivitiesTaskHandler.HandlerName && executionContext.IsTaskStatusFinal())
        {
            await _bgTaskService.EnqueueAsync<PurgeExpiredActivitiesTaskHandler>(new PurgeExpiredActivitiesTaskArgs(),
                new BackgroundTaskOptions
                {
                    ScheduledTime = DateTime.UtcNow.AddSeconds(_configuration.PurgeExpiredActivitiesScheduleDurationInSeconds),
                    CorrelationId = executionContext.TaskInfo.CorrelationId,
                    MaxRetries = executionContext.TaskInfo.MaxRetries,
                    Timeout = TimeSpan.FromSeconds(_configuration.PurgeExpiredActivitiesTimeoutDurationInSeconds)
                });
            _logger.LogInformation($"{nameof(PurgeExpiredActivitiesTaskInterceptor)} queued {nameof(PurgeExpiredActivitiesTaskHandler)} task.");
        }
        _logger.LogInformation($"{nameof(PurgeExpiredActivitiesTaskInterceptor)} finished.");
    }
}
