/*
 * Registers the single recurring SAP scheduler background task at startup, under a fixed
 * correlation id. InitializeAsync passes that id and freshly constructed scheduler args to
 * CreateTaskIfNotExists. That method first asks the task service how many tasks exist for the id
 * and returns early if any do, so running the initializer again does not add a second task.
 */
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Sap.Connector.BackgroundTasks;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl;

public class SapTasksInitializer : IBackgroundTaskInitializer
{
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IBackgroundTaskService<SapBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<SapTasksInitializer> _logger;
    private static readonly Guid SapTaskSchedulerTaskCorrelationId = Guid.Parse("E9B39ED9-3500-0000-A7B5-0B450940EEF9");

    public SapTasksInitializer(
        IUnitOfWorkProvider unitOfWorkProvider,
        IBackgroundTaskService<SapBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<SapTasksInitializer> logger)
    {
        _unitOfWorkProvider = unitOfWorkProvider;
        _taskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
    }

    public async Task InitializeAsync(CancellationToken ct)
    {
        await CreateTaskIfNotExists(
            SapTaskSchedulerTaskCorrelationId,
            new SapTaskSchedulerArgs(),
            scheduleInterval: 3600,
            ct: ct
        );
    }

    private async Task CreateTaskIfNotExists(
        Guid associatedCorrelationId,
        SapTaskSchedulerArgs args,
        int scheduleInterval,
        CancellationToken ct = default)
    {
        BackgroundTaskCount taskStatus = await _taskService.GetTaskCountByCorrelationIdAsync(associatedCorrelationId, ct);

        if (!taskStatus.HasNoTasks())
        {
            // Task already exists, no need to create another one.
            return;
        }

        // The first run is scheduled scheduleInterval seconds from now in UTC. With 3600, an
        // initializer running at 10:00 UTC schedules the task for 11:00 UTC.
        var nextSchedule = DateTime.UtcNow.AddSeconds(scheduleInterval);

        // The task is enqueued with retries set to zero and a two-minute timeout. The correlation
        // id set here is what the count check above looks up on later calls.
        await _taskService.EnqueueAsync<SapBackgroundTaskSchedulerService>(args, new BackgroundTaskOptions
        {
            CorrelationId = associatedCorrelationId,
            ScheduledTime = nextSchedule,
            MaxRetries = 0,
            Timeout = TimeSpan.FromSeconds(120)
        }, ct);
    }
}
