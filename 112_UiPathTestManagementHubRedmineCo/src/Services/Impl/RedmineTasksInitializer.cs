/*
 * At start-up, makes sure a scheduler task exists for Redmine. InitializeAsync opens a unit of
 * work without a transaction and, if no task carries the fixed scheduler correlation id, enqueues
 * a RedmineBackgroundTaskSchedulerService run two minutes later. Errors raised while checking or
 * enqueuing are logged and sent to telemetry instead of being thrown to the caller.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;


namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl;

public class RedmineTasksInitializer : IBackgroundTaskInitializer
{
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IBackgroundTaskService<RedmineBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<RedmineTasksInitializer> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public RedmineTasksInitializer(IUnitOfWorkProvider unitOfWorkProvider, IBackgroundTaskService<RedmineBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory, 
        ILogger<RedmineTasksInitializer> logger,
        IServiceScopeFactory serviceScopeFactory)
    {
        _unitOfWorkProvider = unitOfWorkProvider;
        _taskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task InitializeAsync(CancellationToken ct)
    {
        var scope = _serviceScopeFactory.CreateScope();
        var telemetry = scope.ServiceProvider.GetRequiredService<ITmhTelemetry>();
        try
        {
            // The unit of work is created with no transaction and wraps both the existence check
            // and the enqueue.
            using (var unitOfWork = _unitOfWorkProvider.Create(forceNoTransaction: true))
            {
                await CreateSchedulerTask(ct);
            }
        }
        catch (Exception e)
        {
            _logger.LogWarning("Error on initialization of Redmine background task: "  + e.ToString());
            telemetry.HttpFailure($"Error on initialization of Redmine background task", typeof(RedmineTasksInitializer).FullName, "SchedulerPoll", null,null, e.StackTrace);
        }
    }

    /// <summary>
    /// This id is the same on every start, so the existence check finds a task enqueued by an
    /// earlier start and a second one is not added.
    /// </summary>
    private static readonly Guid RedmineTaskSchedulerTaskCorrelationId = new Guid("B3BEF8FF-056E-4014-8469-B057F00D30AA");

    private async Task CreateSchedulerTask(CancellationToken _ct)
    {
        await CreateTaskIfNotExists(RedmineTaskSchedulerTaskCorrelationId, new RedmineTaskSchedulerArgs(), 120, _ct);
    }


    private async Task CreateTaskIfNotExists(Guid associatedCorrelationId, RedmineTaskSchedulerArgs args, int scheduleInterval, CancellationToken ct = default)
    {
        var taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(associatedCorrelationId, ct);

        if (!taskStatus.HasNoTasks()) { return; }

        // The first run is scheduleInterval seconds from now, so with 120 and a start at 10:00:00
        // UTC it runs at 10:02:00.
        var nextSchedule = DateTime.UtcNow.AddSeconds(scheduleInterval);

        // The task is given no retries and a 120-second timeout, so a run that fails is not
        // retried by the scheduler.
        await _taskService.EnqueueAsync<RedmineBackgroundTaskSchedulerService>(args, new BackgroundTaskOptions
        {
            CorrelationId = associatedCorrelationId,
            ScheduledTime = nextSchedule,
            MaxRetries = 0,
            Timeout = TimeSpan.FromSeconds(120)
        }, ct);
    }
}
