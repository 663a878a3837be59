/*
 * Runs the cleanup step of a project migration job as a scheduler background task. For each run it
 * opens a DI scope, fills the scope's operation context with the job's tenant, user and project,
 * and disables tenant filtering. Inside that it resolves an ordered list of purge processors for
 * the job type and runs them one after another. A processor that throws is logged and skipped, so
 * the later ones still run. When the loop ends, the job's PurgeStatus is set to Completed.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks
{
    /// <summary>
    /// A background task handler, which handles <see cref="ProjectMigrationBackgroundTask"/> for handler: <see cref="PurgeTempDataTaskHandler"/>.
    /// </summary>
    [BackgroundTaskHandler(HandlerName)]
    public class PurgeTempDataTaskHandler : IBackgroundTaskHandler<
        ProjectMigrationBackgroundTaskArgs,
        ProjectMigrationBackgroundTask>
    {
        public const string HandlerName = "PurgeTempDataTaskHandler";
        public static readonly Guid CorrelationId = new("36F0FBDF-CA51-43B5-B0FA-41B1346D8D7C");

        /// <summary>
        /// All of these come from the constructor. Scoped services such as the operation context
        /// accessor and the processors are resolved from a new scope in each run instead.
        /// </summary>
        private readonly ILogger<PurgeTempDataTaskHandler> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IProjectMigrationJobService _projectMigrationJobService;
        private readonly IUserAuthService _userAuthService;
        private readonly ITenantInfoService _tenantInfoService;

        // processors
        private IList<IProjectMigrationProcessor> _purgeProcessors;

        /// <summary>
        /// Only stores the injected services; no work happens until the scheduler calls
        /// ExecuteAsync.
        /// </summary>
        public PurgeTempDataTaskHandler(ILogger<PurgeTempDataTaskHandler> logger, IServiceScopeFactory serviceScopeFactory, IProjectMigrationJobService projectMigrationJobService, IUserAuthService userAuthService,
            ITenantInfoService tenantInfoService)
        {
            _logger = logger;
            _serviceScopeFactory = serviceScopeFactory;
            _projectMigrationJobService = projectMigrationJobService;
            _userAuthService = userAuthService;
            _tenantInfoService = tenantInfoService;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(ProjectMigrationBackgroundTaskArgs args, ProjectMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            _logger.LogInformation("{HandlerName} started.", HandlerName);

            var migrationJob = args.ProjectMigrationJob;
            _logger.LogInformation("Project Import Job Details: {migrationJob}.", migrationJob);

            // Disposing the scope at the end of the run releases the scoped accessor and every
            // processor resolved from it.
            using (var scope = _serviceScopeFactory.CreateScope())
            {
                var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

                // Tenant, user and project are set before any processor is resolved or run, so
                // processors from this scope see that context. Tenant comes before user because
                // both calls await lookups and build the same OperationContext.
                await AddTenantContext(operationContextAccessor, migrationJob);
                await AddUserContext(operationContextAccessor, migrationJob);
                operationContextAccessor.OperationContext.WithProject(migrationJob.ProjectId);

                // Tenant filtering stays disabled only until this using block is disposed. That
                // covers all processors and the job update below.
                using (operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled()))
                {
                    // init migration processors, in order of dependency
                    AddPurgeTempDataProcessors(scope.ServiceProvider, migrationJob);

                    // migration
                    foreach (var purgeProcessor in _purgeProcessors)
                    {
                        // Each processor has its own try/catch, so a failure in one step doesn't
                        // stop the others. Errors are logged at Information level with full
                        // details (depth int.MaxValue) and are not rethrown.
                        try
                        {
                            await purgeProcessor.Process(migrationJob, null);
                        }
                        catch (Exception exception)
                        {
                            _logger.LogInformation("Error in {Type}: {ErrorDetails}..", purgeProcessor.GetType().Name, exception.GetDetails(int.MaxValue));
                        }
                    }

                    // PurgeStatus becomes Completed even when one or more processors threw above.
                    await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob()
                    {
                        Id = migrationJob.Id,
                        PurgeStatus = PurgeStatus.Completed
                    });
                }
            }

            _logger.LogInformation("{HandlerName} finished.", HandlerName);

            // Ok is returned whenever the run reaches this line; only exceptions outside the
            // processor loop prevent it.
            return BackgroundTaskResult.Ok;
        }

        /// <summary>
        /// Replaces the _purgeProcessors field on every run, in the order the processors must
        /// execute. A job type other than Import or Export leaves the field as it was.
        /// </summary>
        private void AddPurgeTempDataProcessors(IServiceProvider serviceProvider, Abstractions.DTOs.ProjectMigrationJobDto migrationJob)
        {
            switch (migrationJob.Type)
            {
                case MigrationJobType.Import:
                    // Import jobs always get the project update and attachment deletion steps,
                    // whatever their status.
                    _purgeProcessors = new List<IProjectMigrationProcessor>()
                    {
                        serviceProvider.GetRequiredService<IProjectMigrationProcessor<UpdateProjectProcessor>>(),
                        serviceProvider.GetRequiredService<IProjectMigrationProcessor<DeleteAttachmentProcessor>>()
                    };

                    // Only a job that ended as Completed or Failed also loses its step logs,
                    // object logs, temp files and cache. For example, an Import job in any other
                    // status gets just the first two processors.
                    if (migrationJob.Status == MigrationJobStatus.Completed || migrationJob.Status == MigrationJobStatus.Failed) // remove temp data
                    {
                        _purgeProcessors.Add(serviceProvider.GetRequiredService<IProjectMigrationProcessor<DeleteMigrationStepLogProcessor>>());
                        _purgeProcessors.Add(serviceProvider.GetRequiredService<IProjectMigrationProcessor<DeleteObjectMigrationLogProcessor>>());
                        _purgeProcessors.Add(serviceProvider.GetRequiredService<IProjectMigrationProcessor<DeleteTempFilesProcessor>>());
                        _purgeProcessors.Add(serviceProvider.GetRequiredService<IProjectMigrationProcessor<DeleteCacheProcessor>>());
                    }
                    break;
                // Export jobs run only the export-side DeleteTempFilesProcessor, which is a
                // different type from the import one with the same name.
                case MigrationJobType.Export:
                    _purgeProcessors = new List<IProjectMigrationProcessor>()
                    {
                        serviceProvider.GetRequiredService<IProjectMigrationProcessor<MigrationProcessors.Export.DeleteTempFilesProcessor>>()
                    };
                    break;
            }
        }

        /// <summary>
        /// The null-conditional accesses mean that when no tenant is found for the id, the context
        /// is given null tenant and account values instead of throwing.
        /// </summary>
        private async Task AddTenantContext(IOperationContextAccessor operationContextAccessor, Abstractions.DTOs.ProjectMigrationJobDto migrationJob)
        {
            var tenantDto = await _tenantInfoService.GetByIdAsync(migrationJob.TenantId);

            operationContextAccessor.OperationContext
                .WithTenant(tenantDto?.Id, tenantDto?.TenantName)
                .WithAccount(tenantDto?.AccountId, tenantDto?.AccountName);
        }

        /// <summary>
        /// The job's CreatedBy user becomes the acting user. IdentityProviderId is read with
        /// .Value, so the user's identity provider id must be set.
        /// </summary>
        private async Task AddUserContext(IOperationContextAccessor operationContextAccessor, Abstractions.DTOs.ProjectMigrationJobDto migrationJob)
        {
            var userDto = await _userAuthService.GetUserByIdAsync(migrationJob.CreatedBy);
            operationContextAccessor.OperationContext.WithUserContext(
                new Common.Messaging.UserContext
                {
                    IdentityProviderId = userDto.IdentityProviderId.Value,
                    IsAdmin = userDto.IsAdmin,
                    UserId = userDto.Id,
                    UserName = userDto.UserName
                });
        }
    }
}
