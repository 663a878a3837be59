/*
 * Runs as a background task handler that picks up pending project migration jobs and hands each
 * one to an import or export handler task. ExecuteAsync creates a DI scope, resolves the operation
 * context and unit of work from it, disables tenant filtering on the context, and waits on a
 * background synchronizer named after this class. For each job it enqueues a handler task whose
 * DeduplicationScope is the job id, then updates the job to Started. It commits once after the
 * whole loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class ProjectMigrationTaskSchedulerService : IBackgroundTaskHandler<ProjectMigrationSchedulerServiceTaskArgs, ProjectMigrationBackgroundTask>
{
    public const string HandlerName = "ProjectMigrationTaskSchedulerService";
    /// <summary>
    /// The initializer checks for existing tasks by this id, and the interceptor reuses the
    /// finished task's id when it re-enqueues this handler.
    /// </summary>
    public static readonly Guid BackgroundTaskCorrelationId = new Guid("E6F183EA-F3E4-4373-8368-F4AB6DE36566");

    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _backgroudTaskService;
    private readonly ILogger<ProjectMigrationTaskSchedulerService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Injected through the constructor, not resolved from the scope that ExecuteAsync creates.
    /// </summary>
    private readonly IProjectMigrationJobService _projectMigrationJobService;
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;


    public ProjectMigrationTaskSchedulerService(
        IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<ProjectMigrationTaskSchedulerService> logger,
        IServiceScopeFactory serviceScopeFactory,
        IProjectMigrationJobService projectMigrationJobService,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration)
    {
        _backgroudTaskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _projectMigrationJobService = projectMigrationJobService;
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(ProjectMigrationSchedulerServiceTaskArgs args,
                                                         ProjectMigrationBackgroundTask backgroundTask,
                                                         CancellationToken ct = default)
    {

        using var scope = _serviceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        var unitOfWorkProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
        // Called before the unit of work is created and before any job is loaded, so the job query
        // runs with this context setting.
        operationContextAccessor.OperationContext.WithTenantFilteringDisabled();
        using var unitOfWork = unitOfWorkProvider.Create(new UnitOfWorkOptions());
        await using var synchronizer = await _synchronizerFactory.CreateBackgroundSynchronizer().WaitAsync(nameof(ProjectMigrationTaskSchedulerService), ct: ct);

        // Loaded after the synchronizer is acquired. An empty result skips the loop and goes
        // straight to the commit.
        var allJobs = await _projectMigrationJobService.GetAllJobsToExecuteAsync();
        // The handler task is enqueued before the status update. If the update throws, CommitAsync
        // is never reached.
        async Task startJobAsync(ProjectMigrationJobDto createdJob)
        {
            // Only ProjectImport goes to the import handler. Every other job type goes to the
            // export handler.
            if (createdJob.Type == Abstractions.Enums.MigrationJobType.ProjectImport)
            {
                await EnqueueProjectImportHandler(createdJob, ct);
            }
            else
            {
                await EnqueueProjectExportHandler(createdJob, ct);
            }

            var updateJobCommand = new UpdateProjectMigrationJob()
            {
                Id = createdJob.Id,
                Status = Abstractions.Enums.MigrationJobStatus.Started,
            };

            await _projectMigrationJobService.UpdateJobAsync(updateJobCommand);
        }

        // Jobs are started one at a time, in the order returned. An exception on one job stops the
        // loop for the remaining jobs.
        foreach (var createdJob in allJobs)
            await startJobAsync(createdJob);

        await unitOfWork.CommitAsync(ct);
        // Returns null instead of a BackgroundTaskResult instance.
        return null;
    }

    private Task EnqueueProjectImportHandler(ProjectMigrationJobDto migrationJob, CancellationToken ct)
    {
        // Example: with ImportHandlerStartDurationInSeconds at 10 and
        // ImportHandlerTimeoutInMinutes at 30, the import task is due 10 seconds from now and gets
        // a 30 minute timeout. The delay is in seconds but the timeout is in minutes.
        return _backgroudTaskService.EnqueueAsync<ProjectImportBackgroundTaskHandler>(new ProjectMigrationBackgroundTaskArgs { ProjectMigrationJob = migrationJob }, new BackgroundTaskOptions
        {
            ScheduledTime = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.ImportHandlerStartDurationInSeconds),
            MaxRetries = 0,
            CorrelationId = ProjectImportBackgroundTaskHandler.CorrelationId,
            Timeout = TimeSpan.FromMinutes(_projectMigrationConfiguration.ImportHandlerTimeoutInMinutes),
            DeduplicationScope = migrationJob.Id.ToString()
        }, ct);
    }

    private Task EnqueueProjectExportHandler(ProjectMigrationJobDto migrationJob, CancellationToken ct)
    {
        // Mirrors the import enqueue, using the export handler type, correlation id and export
        // settings, with the job id again as DeduplicationScope.
        return _backgroudTaskService.EnqueueAsync<ProjectExportBackgroundTaskHandler>(new ProjectMigrationBackgroundTaskArgs { ProjectMigrationJob = migrationJob }, new BackgroundTaskOptions
        {
            ScheduledTime = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.ExportHandlerStartDurationInSeconds),
            MaxRetries = 0,
            CorrelationId = ProjectExportBackgroundTaskHandler.CorrelationId,
            Timeout = TimeSpan.FromMinutes(_projectMigrationConfiguration.ExportHandlerTimeoutInMinutes),
            DeduplicationScope = migrationJob.Id.ToString()
        }, ct);
    }

}
