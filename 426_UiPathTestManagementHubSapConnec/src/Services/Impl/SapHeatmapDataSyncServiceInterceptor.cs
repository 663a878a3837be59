/*
 * Reacts when an SAP background task completes by making sure a heatmap sync task exists for the
 * same correlation id. It parses the task's result data and stops when the parsed connection id is
 * the default value. Otherwise it loads the connection by the task's correlation id and passes
 * that connection's project id to the new task. The sync task is enqueued only when the scheduler
 * reports no tasks under that correlation id, so repeated completions do not pile up duplicates.
 * Task start needs no handling.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl;

// @formatter:off
public class SapHeatmapDataSyncServiceInterceptor :
    IBackgroundTaskInterceptor<SapBackgroundTask>
{
    private readonly IBackgroundTaskService<SapBackgroundTask>
        _taskService;
    private readonly ILogger<SapHeatmapDataSyncServiceInterceptor> _logger;
    private readonly ISapConnectionService _connectionService;

    public SapHeatmapDataSyncServiceInterceptor(
        IBackgroundTaskService<SapBackgroundTask> taskService,
        ILogger<SapHeatmapDataSyncServiceInterceptor> logger,
        ISapConnectionService connectionService)
    {
        _taskService = taskService;
        _logger = logger;
        _connectionService = connectionService;
    }

    // @formatter:on
    public int OrderNo { get; } = 10;

    public async Task HandleTaskCompletedAsync(BackgroundTaskExecutionContext executionContext)
    {
        var sapPollArgs = SapPollingSyncArgs.From(executionContext.ResultData);

        if (sapPollArgs.ConnectionId == default)
        {
            // no sapConnectionId, no datasources to sync
            return;
        }

        // The connection is looked up by the completed task's correlation id, not by the parsed
        // ConnectionId. The parsed id serves only as the go/no-go check above.
        var connectorId = executionContext.CorrelationId;

        var connector = await _connectionService.GetByIdAsync(connectorId);

        SapBackgroundTaskHeatmapSyncService.SapHeatmapSyncArgsBag bag =
            new SapBackgroundTaskHeatmapSyncService.SapHeatmapSyncArgsBag
            {
                ProjectId = connector.TmProjectId
            };

        BackgroundTaskCount taskCount = await _taskService
            .GetTaskCountByCorrelationIdAsync(executionContext.CorrelationId);

        if (taskCount.HasNoTasks())
        {
            // A five-field cron expression that fires every minute. Reusing the same correlation
            // id ties the sync task to this connection, so the count check above finds it on the
            // next completion.
            string taskSchedule = "* * * * *";
            var sapHeatmapBag = new BackgroundTaskOptions
            {
                Schedule = taskSchedule,
                CorrelationId = executionContext.CorrelationId
            };

            await _taskService.EnqueueAsync<SapBackgroundTaskHeatmapSyncService>(bag, sapHeatmapBag);
        }
    }

    public Task HandleTaskStartedAsync(BackgroundTaskExecutionContext executionContext)
    {
      return Task.CompletedTask;
    }
}
