/*
 * Keeps Redmine requirement polling running as a chain that renews itself. Each time a Redmine
 * background task finishes, the interceptor looks up the connection keyed by the task's
 * correlation id and enqueues the next RedmineRequirementsSyncBackgroundTaskHandler run one
 * polling interval after the finished run's scheduled time. A successful run reports success to
 * telemetry. A faulted run is logged, reported as a failure unless its error comes from routine
 * polling, and then rescheduled the same way. A connection that no longer exists ends the chain,
 * since nothing is enqueued for it.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Model;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.RedmineApi.Serialization.Exceptions;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;


namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    public class RedmineRequirementsSyncServiceInterceptor : IBackgroundTaskInterceptor<RedmineBackgroundTask>
    {
        private readonly IBackgroundTaskService<RedmineBackgroundTask> _taskService;
        private readonly ILogger<RedmineRequirementsSyncServiceInterceptor> _logger;
        private readonly IRedmineConnectionService _connectionService;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        public int OrderNo => 10;

        public RedmineRequirementsSyncServiceInterceptor(IBackgroundTaskService<RedmineBackgroundTask> taskService,
            ILogger<RedmineRequirementsSyncServiceInterceptor> logger,
            IServiceScopeFactory serviceScopeFactory,
            IRedmineConnectionService connectionService)
        {
            _taskService = taskService;
            _logger = logger;
            _connectionService = connectionService;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
        {
            // The correlation id is the lookup key for the connection, and returning here when
            // none is found stops any further polling for it.
            var connection = await _connectionService.GetRedmineConnectionAsync(executionContext.Min.CorrelationId!.Value);
            if (connection == null)
            {
                return;
            }
            var executionSummary = await _taskService.GetTaskCountByCorrelationIdAsync(executionContext.Min.CorrelationId!.Value);

            // The context may arrive without the full task record, so the record is loaded by id
            // because its status, output and scheduled time are read below.
            if (executionContext.Task == null)
            {
                executionContext.Task = await _taskService.GetTaskInfoAsync(executionContext.Min.TaskId);
            }
            int scheduleInterval = connection.PollingInterval;
            using var scope = _serviceScopeFactory.CreateScope();
            var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
            if (executionContext.Task.Status == BackgroundTaskStatus.Successful)
            {
                telemetry.HttpSuccess();
                // The interval is counted in seconds from OriginalScheduledTime rather than from
                // the current time, so the length of a run does not shift the cadence. For
                // example, a run scheduled for 12:00:00 with an interval of 300 is followed by one
                // at 12:05:00, even if it finished at 12:00:40.
                var nextScheduleTask = new BackgroundTaskOptions
                {
                    CorrelationId = executionContext.Min.CorrelationId.Value,
                    TenantId = connection.TenantId,
                    ScheduledTime = executionContext.Task.OriginalScheduledTime.AddSeconds(scheduleInterval),
                    MaxRetries = EntityConstants.DefaultMaxRetriesBackgroundTask,
                    Timeout = EntityConstants.DefaultBackgroundTaskTimeout
                };

                await _taskService.EnqueueAsync<RedmineRequirementsSyncBackgroundTaskHandler>(new RedminePollingSyncArgs { ConnectionId = connection.Id }, nextScheduleTask);

                return;
            }

            if (executionContext.Task.Status == BackgroundTaskStatus.Faulted)
            {
                _logger.LogWarning(executionContext.Task.Output);
                // The failure's exception is taken from the task metadata, with a fallback
                // exception used when none was stored.
                var exception = (Exception?)executionContext.Task.Metadata ?? new ExpressionParsingException("");
                var message = exception.Message;
                


                // These three exception types are only logged, while every other exception is sent
                // to telemetry with its input, metadata, expanded properties and stack trace.
                if (exception is HttpRequestException || exception is FetchRedmineIssuesException || exception is OperationCanceledException)
                {
                    //If the exception is raised by the polling mechanism, we don't want to spam TmH with redundant warnings
                }
                else
                {
                    telemetry.HttpFailure(message, exception.GetType().ToString(), executionContext.Task.Input, executionContext.Task.Metadata?.ToString(), exception.ToExpandoObject(), exception.StackTrace);

                }
                // Faulted runs are rescheduled on the same cadence as successful ones, so a
                // failing poll keeps trying every interval. Tasks in any other status get no
                // successor.
                var nextScheduleTask = new BackgroundTaskOptions
                {
                    CorrelationId = executionContext.Min.CorrelationId.Value,
                    TenantId = connection.TenantId,
                    ScheduledTime = executionContext.Task.OriginalScheduledTime.AddSeconds(scheduleInterval),
                    Timeout = EntityConstants.DefaultBackgroundTaskTimeout,
                    MaxRetries = EntityConstants.DefaultMaxRetriesBackgroundTask,
                };

                await _taskService.EnqueueAsync<RedmineRequirementsSyncBackgroundTaskHandler>(new RedminePollingSyncArgs { ConnectionId = connection.Id }, nextScheduleTask);
            }

        }
        /// <summary>
        /// Nothing happens when a task starts, because all the work is done on completion.
        /// </summary>
        public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext) => Task.CompletedTask;
    }
}
