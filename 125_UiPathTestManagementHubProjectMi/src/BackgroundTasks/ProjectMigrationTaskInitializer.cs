/*
 * Seeds three recurring background tasks: the project migration scheduler, the temp data purge and
 * the expired attachment purge. Each is seeded only when no task with its correlation id is found.
 * InitializeAsync opens a read-committed unit of work, waits on a background synchronizer, runs
 * the three checks in turn and commits once at the end. Each check counts tasks by that handler's
 * correlation id and, if HasNoTasks holds, enqueues one task due a configured number of seconds
 * from now, with zero retries and a timeout in seconds.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

public class ProjectMigrationTaskInitializer : IBackgroundTaskInitializer
{
    public const string InitializerName = "ProjectMigrationTaskInitializer";
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _taskService;
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<ProjectMigrationTaskInitializer> _logger;
    private readonly ProjectMigrationConfiguration _migrationConfiguration;

    public ProjectMigrationTaskInitializer(
        IUnitOfWorkProvider unitOfWorkProvider,
        IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<ProjectMigrationTaskInitializer> logger,
        IOptions<ProjectMigrationConfiguration> migrationConfiguration
        )
    {
        _unitOfWorkProvider = unitOfWorkProvider;
        _taskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _migrationConfiguration = migrationConfiguration.Value;
    }


    public async Task InitializeAsync(CancellationToken ct)
    {
        // Declared before the synchronizer, so it is disposed after it. All three counts and
        // enqueues run while it is open, and it is committed only after all of them have run.
        using var unitOfWork = _unitOfWorkProvider.Create(new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted });
        // Waits on a background synchronizer named after this class before any check runs. With
        // await using, it is disposed when the method exits, which on success is after
        // CommitAsync.
        await using var synchronizer = await _synchronizerFactory.CreateBackgroundSynchronizer().WaitAsync(nameof(ProjectMigrationTaskInitializer), ct: ct);

        await AddProjectMigrationTaskSchedulerService(ct);
        await AddPurgeTempDataTaskSchedulerService(ct);
        await AddPurgeExpiredAttachmentsTaskSchedulerService(ct);

        // Reached only if all three checks succeed. An exception in any of them leaves the unit of
        // work uncommitted.
        await unitOfWork.CommitAsync(ct);
    }

    private async Task AddProjectMigrationTaskSchedulerService(CancellationToken ct)
    {
        // The correlation id is the only link between this check and the task enqueued below, so
        // both must use the same value.
        var tasks = await _taskService.GetTaskCountByCorrelationIdAsync(ProjectMigrationTaskSchedulerService.BackgroundTaskCorrelationId, ct);

        if (tasks.HasNoTasks())
        {
            // Example: with MigrationServiceStartDurationInSeconds at 30, the first run is due 30
            // seconds after UtcNow. A value of 0 makes it due immediately.
            var nextSchedule = DateTime.UtcNow.AddSeconds(_migrationConfiguration.MigrationServiceStartDurationInSeconds);
            await _taskService.EnqueueAsync<ProjectMigrationTaskSchedulerService>(new ProjectMigrationSchedulerServiceTaskArgs(), new BackgroundTaskOptions
            {
                ScheduledTime = nextSchedule,
                CorrelationId = ProjectMigrationTaskSchedulerService.BackgroundTaskCorrelationId,
                MaxRetries = 0,
                Timeout = TimeSpan.FromSeconds(_migrationConfiguration.MigrationServiceTimeoutInSeconds)
            }, ct);
        }
    }

    private async Task AddPurgeTempDataTaskSchedulerService(CancellationToken ct)
    {
        // Same count-then-enqueue pattern, keyed by the temp data purge correlation id, with its
        // own start delay and timeout settings.
        var tasks = await _taskService.GetTaskCountByCorrelationIdAsync(PurgeTempDataSchedulerService.BackgroundTaskCorrelationId, ct);

        if (tasks.HasNoTasks())
        {
            var nextSchedule = DateTime.UtcNow.AddSeconds(_migrationConfiguration.PurgeTempDataServiceStartDurationInSeconds);
            await _taskService.EnqueueAsync<PurgeTempDataSchedulerService>(new PurgeTempDataSchedulerServiceTaskArgs(), new BackgroundTaskOptions
            {
                ScheduledTime = nextSchedule,
                CorrelationId = PurgeTempDataSchedulerService.BackgroundTaskCorrelationId,
                MaxRetries = 0,
                Timeout = TimeSpan.FromSeconds(_migrationConfiguration.PurgeTempDataServiceTimeoutInSeconds)
            }, ct);
        }
    }

    private async Task AddPurgeExpiredAttachmentsTaskSchedulerService(CancellationToken ct)
    {
        // Same pattern for the expired attachment purge. If this check throws, the tasks enqueued
        // above are not committed either, since all three share one unit of work.
        var tasks = await _taskService.GetTaskCountByCorrelationIdAsync(PurgeExpiredAttachmentsSchedulerService.BackgroundTaskCorrelationId, ct);

        if (tasks.HasNoTasks())
        {
            var nextSchedule = DateTime.UtcNow.AddSeconds(_migrationConfiguration.PurgeExpiredAttachmentsServiceStartDurationInSeconds);
            await _taskService.EnqueueAsync<PurgeExpiredAttachmentsSchedulerService>(new PurgeExpiredAttachmentsSchedulerServiceTaskArgs(), new BackgroundTaskOptions
            {
                ScheduledTime = nextSchedule,
                CorrelationId = PurgeExpiredAttachmentsSchedulerService.BackgroundTaskCorrelationId,
                MaxRetries = 0,
                Timeout = TimeSpan.FromSeconds(_migrationConfiguration.PurgeExpiredAttachmentsServiceTimeoutInSeconds)
            }, ct);
        }
    }
}
