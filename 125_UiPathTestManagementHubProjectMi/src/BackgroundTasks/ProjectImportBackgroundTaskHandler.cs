/*
 * Runs a project import job as a background task. It first seeds a scoped operation context with
 * the job's tenant, project and migration state, and cancels the job if the tenant or project
 * cannot be found. It then runs a fixed, ordered chain of import processors over a temp directory
 * created for this run. Exceptions from setup or the import chain are caught and recorded on one
 * shared ProjectMigrationBackgroundTaskContext rather than rethrown. As a result, the log
 * processors, the finishing processors and the final status update in the finally block run on
 * both success and failure. Job status changes go through the base class helpers.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

/// <summary>
/// Registers this handler with the scheduler under HandlerName, which nameof makes equal to the
/// class name.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class ProjectImportBackgroundTaskHandler(
    ILogger<ProjectImportBackgroundTaskHandler> logger,
    IServiceScopeFactory serviceScopeFactory,
    IProjectMigrationJobService projectMigrationJobService,
    IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
    IUserAuthService userAuthService,
    ITenantInfoService tenantInfoService,
    IProjectService projectService
    ) : ProjectMigrationBackgroundTaskHandlerBase(logger, serviceScopeFactory, projectMigrationJobService, projectMigrationConfiguration.Value, userAuthService, tenantInfoService, projectService),
    IBackgroundTaskHandler<ProjectMigrationBackgroundTaskArgs, ProjectMigrationBackgroundTask>
{
    public const string HandlerName = nameof(ProjectImportBackgroundTaskHandler);
    public static readonly Guid CorrelationId = new("43DBCAFF-0E0A-4D90-9353-D388CF837303");

    /// <summary>
    /// Returns Ok on every path that completes, including cancellation and failure, so the job's
    /// stored status, not the task result, reports the outcome. An exception raised inside the
    /// finally block is the only thing that leaves this method.
    /// </summary>
    public async Task<BackgroundTaskResult> ExecuteAsync(ProjectMigrationBackgroundTaskArgs args, ProjectMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        var importJob = args.ProjectMigrationJob;
        Logger.LogInformation("{HandlerName} started. Project Import Job Details: {ImportJob}", HandlerName, importJob);

        // Disposed when the method returns, after the finally block, so every processor resolved
        // from this scope stays alive through the log and finish steps.
        using var scope = ServiceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        // Only ids are set here. After the existence checks pass, AddTenantContext calls
        // WithTenant again with the tenant name and account data.
        operationContextAccessor.OperationContext.WithTenant(importJob.TenantId);
        operationContextAccessor.OperationContext.WithProject(importJob.ProjectId);
        operationContextAccessor.OperationContext.WithProjectMigration(isInProgress: true);
        operationContextAccessor.OperationContext.WithProjectMigrationJob(importJob);

        // A missing tenant or project marks the job Cancelled, not Failed. The method returns
        // before the temp directory exists, so no log or finish processors run for such a job.
        if (!await CheckIfTenantExists(importJob.TenantId))
        {
            var errorMessage = $"Error Code: {ApplicationErrorCode.ProjectImportTenantNotFound}, cannot execute Project Import Job, Unknown Tenant, TenantId: {importJob.TenantId}";
            await UpdateStatusToCancelled(importJob, errorMessage, HandlerName);
            Logger.LogInformation("{HandlerName} finished.", HandlerName);
            return BackgroundTaskResult.Ok;
        }

        if (!await CheckIfProjectExists(importJob.ProjectId))
        {
            var errorMessage = $"Error Code: {ApplicationErrorCode.ProjectImportProjectNotFound}, cannot execute Project Import Job, Project does not exist, Project Id: {importJob.ProjectId}, TenantId: {importJob.TenantId}";
            await UpdateStatusToCancelled(importJob, errorMessage, HandlerName);
            Logger.LogInformation("{HandlerName} finished.", HandlerName);
            return BackgroundTaskResult.Ok;
        }

        // Builds a path of the form <system temp>/TMH-<job id>/<new guid>. The random last segment
        // gives each run of the same job its own folder, and the package file path is built inside
        // it.
        var jobTempDirectory = Path.Combine(Path.GetTempPath(), $"TMH-{importJob.Id}", Guid.NewGuid().ToString());
        var context = new ProjectMigrationBackgroundTaskContext
        {
            MigrationJobTempDirectory = jobTempDirectory,
            PackageFileFullName = Path.Combine(jobTempDirectory, importJob.PackageName)
        };

        try
        {
            // Created inside the try, so a failure to create the directory is recorded as a job
            // failure instead of escaping the handler.
            FileSystemHelper.CreateDirectory(context.MigrationJobTempDirectory, isOverwritten: true);

            await AddTenantContext(operationContextAccessor, importJob);
            await AddUserContext(operationContextAccessor, importJob);
            // Throws once the retry limit is reached. The catch below turns that into IsError, and
            // UpdateFinalStatus then marks the job Failed.
            await UpdateExecutionStarted(importJob);

            // Processors run one at a time in list order, all sharing the same context. The first
            // one that throws stops the rest.
            foreach (var processor in GetImportProcessors(scope.ServiceProvider))
                await processor.Process(importJob, context);
        }
        catch (Exception ex)
        {
            // These two fields are what UpdateFinalStatus reads: IsError selects Failed, and
            // ErrorMessage becomes the stored Details.
            context.IsError = true;
            context.ErrorMessage = ex.GetDetails(5000);
            Logger.LogError("{ErrorMessage}", context.ErrorMessage);
        }
        finally
        {
            // Runs after the catch, so the log processors see the final IsError and ErrorMessage.
            // They also run before the finish list, which contains processors whose type names
            // refer to migration logs.
            foreach (var processor in GetImportLogProcessors(scope.ServiceProvider))
                await processor.Process(importJob, context);

            foreach (var processor in await GetImportFinishProcessors(scope.ServiceProvider, importJob))
                await processor.Process(importJob, context);
            // Reached only if every processor in the finally block completes; a throw there skips
            // the final status update.
            await UpdateFinalStatus(importJob, context);
        }

        Logger.LogInformation("{HandlerName} finished.", HandlerName);
        return BackgroundTaskResult.Ok;
    }

    /// <summary>
    /// List order is execution order, so a processor placed after another runs later in the same
    /// shared context. Because this is called inside the try, a missing registration that makes
    /// GetRequiredService throw becomes a job failure.
    /// </summary>
    private static List<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor> GetImportProcessors(IServiceProvider serviceProvider)
    {
        return
        [
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportPackageProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestCaseProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestSetProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportRequirementProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestStepProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportRequirementTestCaseAssignmentProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestSetTestCaseAssignmentProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportDefectProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestExecutionProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestCaseLogProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestStepLogProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportAttachmentProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportObjectLabelProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportCustomFieldValueProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportTestExecutionReportProcessor>>(),
        ];
    }

    /// <summary>
    /// Called from the finally block, so a resolution error here is not caught by the handler and
    /// propagates out of ExecuteAsync.
    /// </summary>
    private static List<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor> GetImportLogProcessors(IServiceProvider serviceProvider)
    {
        return
        [
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ProjectMigrationStepLogExportProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ObjectMigrationLogExportProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ObjectMigrationLogSummaryProcessor>>(),
        ];
    }

    /// <summary>
    /// Builds the finishing chain, adding UpdateProjectProcessor at the front when the job's
    /// project is inactive.
    /// </summary>
    private async Task<List<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor>> GetImportFinishProcessors(IServiceProvider serviceProvider, ProjectMigrationJobDto importJob)
    {
        var processors = new List<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor>
        {
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<ImportNotificationProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<DeleteTempFilesProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<DeleteCacheProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<DeleteAttachmentProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<DeleteObjectMigrationLogProcessor>>(),
            serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<DeleteMigrationStepLogProcessor>>()
        };
        // The project is loaded again at finish time rather than reused from the earlier existence
        // check.
        var project = await ProjectService.GetByIdAsync(importJob.ProjectId);
        // Null-safe check: a missing project gives null, and null == false is false, so
        // UpdateProjectProcessor is added only when the project is found with IsActive false.
        if (project?.IsActive == false)
            processors.Insert(0, serviceProvider.GetRequiredService<Abstractions.MigrationProcessorInterfaces.IProjectMigrationProcessor<UpdateProjectProcessor>>());
        return processors;
    }
}
