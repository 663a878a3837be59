/*
 * Keeps the SAP scheduler task recurring. After a task with handler type
 * SapBackgroundTaskScheduler reaches a final status, it counts the tasks that share that task's
 * correlation id. If none remain, it enqueues the next scheduler run one hour later with the same
 * arguments, correlation id and retry limit. Start notifications are ignored, and failures while
 * counting or enqueuing are logged instead of thrown.
 */
using Microsoft.Extensions.Logging;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl
{
    public class SapBackgroundTaskSchedulerServiceInterceptor : IBackgroundTaskInterceptor<SapBackgroundTask>
    {
        private readonly IBackgroundTaskService<SapBackgroundTask> _taskService;
        private readonly ILogger<SapBackgroundTaskSchedulerServiceInterceptor> _logger;

        public SapBackgroundTaskSchedulerServiceInterceptor(IBackgroundTaskService<SapBackgroundTask> taskService, ILogger<SapBackgroundTaskSchedulerServiceInterceptor> logger)
        {
            _taskService = taskService;
            _logger = logger;
        }

        public int OrderNo => 20;
       

        public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
        {
            // Tasks of other handler types, and status changes that are not final, fall through
            // with no effect.
            if(executionContext.TaskInfo.HandlerType == "SapBackgroundTaskScheduler" && executionContext.IsTaskStatusFinal())
            {
                // The cast happens before the try block, so arguments of another type throw here
                // rather than being logged.
                var args = (SapTaskSchedulerArgs)executionContext.Arguments;

                try
                {
                    // The null-forgiving Value throws if the task has no correlation id. Because
                    // this is inside the try block, that exception is caught and logged, and no
                    // new run is enqueued.
                    BackgroundTaskCount taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(executionContext.TaskInfo.CorrelationId!.Value, executionContext.CancellationToken);

                    if (taskStatus.HasNoTasks())
                    {
                        // 3600 seconds is one hour, so a task finishing at 10:00 UTC gets its
                        // successor scheduled for 11:00 UTC. That run is given a 120-second
                        // timeout.
                        var nextSchedule = System.DateTime.UtcNow.AddSeconds(3600);
                        await this._taskService.EnqueueAsync<SapBackgroundTaskSchedulerService>(args, new BackgroundTaskOptions()
                        {
                            CorrelationId = executionContext.TaskInfo.CorrelationId,
                            ScheduledTime = nextSchedule,
                            MaxRetries = executionContext.TaskInfo.MaxRetries,
                            Timeout = System.TimeSpan.FromSeconds(120)
                        });
                    }
                }
                catch (System.Exception excp)
                {
                    _logger.LogError(excp, "Failed to initialized Sap polling.");
                }
              
            }

        }

        public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
        {
            return Task.CompletedTask;
        }
    }
}
