/*
 * Finds project-migration jobs whose temporary data should be purged, across all tenants, and fans
 * each one out to its own PurgeTempDataTaskHandler task. ExecuteAsync runs the work through
 * BackgroundTaskResult.Ok.ExecuteAsync with tenant filtering disabled, so GetAllJobsToPurgeAsync
 * is not limited to one tenant. For each job it first enqueues the handler task and then sets the
 * job's purge status to Waiting. PurgeTempDataSchedulerServiceInterceptor re-enqueues this service
 * after each run reaches a final status, which makes the sweep periodic.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Diagnostics.CodeAnalysis;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class PurgeTempDataSchedulerService : IBackgroundTaskHandler<PurgeTempDataSchedulerServiceTaskArgs, ProjectMigrationBackgroundTask>
{
    public const string HandlerName = $"PurgeTempDataSchedulerService";
    public static readonly Guid BackgroundTaskCorrelationId = new("4ECF04A3-A532-40E0-9A40-C45A9EA3F6EF");
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly IBackgroundTaskService<ProjectMigrationBackgroundTask> _backgroudTaskService;
    private readonly ILogger<PurgeTempDataSchedulerService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IProjectMigrationJobService _projectMigrationJobService;
    private readonly ProjectMigrationConfiguration _projectMigrationConfiguration;

    public PurgeTempDataSchedulerService(
        IBackgroundTaskService<ProjectMigrationBackgroundTask> taskService,
        ISynchronizerFactory synchronizerFactory,
        ILogger<PurgeTempDataSchedulerService> logger,
        IServiceScopeFactory serviceScopeFactory,
        IProjectMigrationJobService projectMigrationJobService,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration)
    {
        // The options value is read once at construction, so the handler start delay and timeout
        // used for the fan-out stay fixed for this instance.
        _backgroudTaskService = taskService;
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _projectMigrationJobService = projectMigrationJobService;
        _projectMigrationConfiguration = projectMigrationConfiguration.Value;
    }

    [SuppressMessage("SonarQube", "S4457:Needed the async await here", Justification = "<Pending>")]
    public Task<BackgroundTaskResult> ExecuteAsync(PurgeTempDataSchedulerServiceTaskArgs args, ProjectMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        return BackgroundTaskResult.Ok.ExecuteAsync(
            backgroundTask,
            _serviceScopeFactory,
            _synchronizerFactory,
            ctx => ctx.WithTenantFilteringDisabled(), //  We need to disable tenancy for getting all jobs from all tenacies
            _ => async ct1 =>
            {
                // An empty result enqueues nothing and updates no job.
                var jobsToPurge = await _projectMigrationJobService.GetAllJobsToPurgeAsync();

                foreach (var job in jobsToPurge)
                {
                    // Each handler is scheduled relative to its own enqueue time. For example,
                    // with PurgeHandlerStartDurationInSeconds of 30, a job enqueued at 12:00:00
                    // UTC is scheduled for 12:00:30 UTC. All handlers share
                    // PurgeTempDataTaskHandler.CorrelationId, and the enqueue uses the outer
                    // cancellation token.
                    await _backgroudTaskService.EnqueueAsync<PurgeTempDataTaskHandler>(
                        new ProjectMigrationBackgroundTaskArgs { ProjectMigrationJob = job }, 
                        new BackgroundTaskOptions 
                        {
                            ScheduledTime = DateTime.UtcNow.AddSeconds(_projectMigrationConfiguration.PurgeHandlerStartDurationInSeconds),
                            MaxRetries = 0, //Purge is a one-shot deal
                            CorrelationId = PurgeTempDataTaskHandler.CorrelationId,
                            Timeout = TimeSpan.FromSeconds(_projectMigrationConfiguration.PurgeHandlerTimeoutInSeconds),
                        }, 
                        ct);

                    // The status is written only after the enqueue returns. If enqueuing throws,
                    // this job keeps its previous purge status and the loop stops at it.
                    UpdateProjectMigrationJob updateJob = new()
                    {
                        Id = job.Id,
                        PurgeStatus = PurgeStatus.Waiting   //  the batch handling will update the purge status
                    };
                    await _projectMigrationJobService.UpdateJobAsync(updateJob);
                }
            }, 
            ct);
    }
}
