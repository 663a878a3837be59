/*
 * Shared base for project migration background handlers. It holds the injected services and
 * provides the helpers that move a migration job through its stored statuses: Cancelled when
 * prerequisites are missing, InProgress with start time and retry bookkeeping, then Failed or
 * Succeeded. It also fills a scoped operation context with tenant, account and user data loaded
 * from their services. Each status change is sent as an UpdateProjectMigrationJob command keyed by
 * the job Id.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

public abstract class ProjectMigrationBackgroundTaskHandlerBase(
    ILogger<ProjectMigrationBackgroundTaskHandlerBase> logger,
    IServiceScopeFactory serviceScopeFactory,    
    IProjectMigrationJobService projectMigrationJobService,
    ProjectMigrationConfiguration projectMigrationConfiguration,
    IUserAuthService userAuthService,
    ITenantInfoService tenantInfoService,
    IProjectService projectService)
{
    protected ILogger<ProjectMigrationBackgroundTaskHandlerBase> Logger => logger;    
    protected IProjectMigrationJobService ProjectMigrationJobService => projectMigrationJobService;
    protected ProjectMigrationConfiguration ProjectMigrationConfiguration => projectMigrationConfiguration;
    protected IUserAuthService UserAuthService => userAuthService;
    protected ITenantInfoService TenantInfoService => tenantInfoService;    
    protected IProjectService ProjectService => projectService;
    protected IServiceScopeFactory ServiceScopeFactory => serviceScopeFactory;

    protected async Task UpdateExecutionStarted(ProjectMigrationJobDto migrationJob)
    {
        // The limit is checked before any update is written. For example, with a maximum of 3 and
        // RetryCount 3, this throws and the job keeps its previous stored status until a later
        // status update.
        if (migrationJob.RetryCount >= ProjectMigrationConfiguration.ProjectMigrationJobMaxRetryCount)
        {
             throw new CustomInvalidOperationException(ApplicationErrorCode.ProjectMigrationProcessFailed, $"Retry count exceeded, job failed. Job Details: {migrationJob}");
        }

        var updateJobCommand = new UpdateProjectMigrationJob
        {
            ExecutionStarted = DateTime.UtcNow,
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress
        };
        // A recorded earlier start (not null and not DateTime.MinValue) means this is a rerun, so
        // RetryCount is incremented on both the DTO and the command. On a first run, RetryCount
        // stays unchanged and is not set on the command. Example: the second run takes it from 0
        // to 1.
        if ((migrationJob.ExecutionStarted.HasValue) && (migrationJob.ExecutionStarted.Value != DateTime.MinValue))        
            updateJobCommand.RetryCount = ++migrationJob.RetryCount;
           
        await ProjectMigrationJobService.UpdateJobAsync(updateJobCommand);

        // Mirrors the stored values onto the DTO so later steps in the same run see InProgress and
        // the new start time.
        migrationJob.ExecutionStarted = updateJobCommand.ExecutionStarted;
       migrationJob.Status = updateJobCommand.Status;
    }

    protected async Task UpdateFinalStatus(
        ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        var updateJobCommand = new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            ExecutionFinished = DateTime.UtcNow
        };

        // Marks the job Failed when the context flags an error or the retry count is above the
        // configured maximum. In both cases the context's ErrorMessage is stored as Details.
        if (context.IsError || migrationJob.RetryCount > ProjectMigrationConfiguration.ProjectMigrationJobMaxRetryCount)
        {
            updateJobCommand.Details = context.ErrorMessage;
            updateJobCommand.Status = MigrationJobStatus.Failed;
        }
        else
        {
            // Details are filled only on success, and their content depends on the job type.
            SetJobCompletionProperties(migrationJob, context, updateJobCommand);
            updateJobCommand.Status = MigrationJobStatus.Succeeded;
        }

        await ProjectMigrationJobService.UpdateJobAsync(updateJobCommand);
    }

    /// <summary>
    /// Unlike UpdateFinalStatus, this sets no ExecutionFinished time. It only writes the Cancelled
    /// status and the reason.
    /// </summary>
    protected async Task UpdateStatusToCancelled(ProjectMigrationJobDto migrationJob, string errorMessage, string handlerName)
    {
        var updateJobCommand = new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.Cancelled,
            Details = errorMessage
        };
        await ProjectMigrationJobService.UpdateJobAsync(updateJobCommand);

        Logger.LogWarning(
            "Stopped processing {JobType} job '{JobId}' in {Handler}, ErrorMessage: {ErrorMessage}, TenantId: {TenantId}", 
            migrationJob.Type.ToString(), migrationJob.Id, handlerName, errorMessage, migrationJob.TenantId);
    }

    protected async Task AddTenantContext(IOperationContextAccessor operationContextAccessor, ProjectMigrationJobDto migrationJob)
    {
        var tenant = await TenantInfoService.GetByIdAsync(migrationJob.TenantId);
        // If the tenant lookup returns null, null ids and names are passed to WithTenant and
        // WithAccount.
        operationContextAccessor.OperationContext.WithTenant(tenant?.Id, tenant?.TenantName).WithAccount(tenant?.AccountId, tenant?.AccountName);
    }

    protected async Task AddUserContext(IOperationContextAccessor operationContextAccessor, ProjectMigrationJobDto migrationJob)
    {
        var user = await UserAuthService.GetUserByIdAsync(migrationJob.CreatedBy);
        operationContextAccessor.OperationContext.WithUserContext(new UserContext
        {
            IsAdmin = user.IsAdmin,
            UserId = user.Id,
            UserName = user.UserName,
            IdentityProviderId = user.IdentityProviderId ?? Guid.Empty
        });
    }

    protected Task<bool> CheckIfTenantExists(Guid tenantId)
    {
        return TenantInfoService.CheckTenantExistsAsync(tenantId);
    }

    protected async Task<bool> CheckIfProjectExists(Guid projectId)
    {
        // Existence is decided by loading the project; a null result counts as not found.
        return (await ProjectService.GetByIdAsync(projectId)) != null;
    }

    private static void SetJobCompletionProperties(ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context, UpdateProjectMigrationJob updateJobCommand)
    {
        // Export jobs store the context's RedirectUrl as Details along with its Manifest. Any
        // other job type, such as an import, stores an empty Details.
        if (migrationJob.Type == MigrationJobType.Export)
        {
            updateJobCommand.Details = context.RedirectUrl;
            updateJobCommand.Manifest = context.Manifest;
        }
        else
        {
            updateJobCommand.Details = string.Empty;
        }
    }
}
