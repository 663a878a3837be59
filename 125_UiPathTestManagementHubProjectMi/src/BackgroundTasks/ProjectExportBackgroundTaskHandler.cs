/*
 * Runs a project export job as a background task. It scopes an operation context to the job's
 * tenant and project and cancels the job if either no longer exists. Otherwise it builds one
 * shared context, holding a per-run temp directory and a manifest, and passes it through an
 * ordered chain of export processors chosen from the job's options. Exceptions from that chain are
 * recorded on the context instead of being rethrown. A chain of finishing processors and the final
 * status update then run whether or not the export succeeded. Each path that completes returns Ok,
 * so the outcome is reported through the job status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

/// <summary>
/// The handler is registered under HandlerName, the same constant used as the logging prefix on
/// every message below.
/// </summary>
[BackgroundTaskHandler(HandlerName)]
public class ProjectExportBackgroundTaskHandler : ProjectMigrationBackgroundTaskHandlerBase, IBackgroundTaskHandler<ProjectMigrationBackgroundTaskArgs, ProjectMigrationBackgroundTask>
{
    public const string HandlerName = "ProjectExportBackgroundTaskHandler";
    public static readonly Guid CorrelationId = new("C2D2B92A-BEE7-4D7E-B1F0-DB987217C9C0");
    /// <summary>
    /// Read once at construction and used only to decide whether the email processor joins the
    /// finishing chain.
    /// </summary>
    private readonly PlatformConfiguration _platformConfiguration;

    public ProjectExportBackgroundTaskHandler(
        ILogger<ProjectExportBackgroundTaskHandler> logger,
        IServiceScopeFactory serviceScopeFactory,
        IProjectMigrationJobService projectMigrationJobService,
        IOptions<ProjectMigrationConfiguration> projectMigrationConfiguration,
        IOptions<PlatformConfiguration> platformConfigOptions,
        IUserAuthService userAuthService,
        ITenantInfoService tenantInfoService,
        IProjectService projectService)
        : base(
        logger,
        serviceScopeFactory,
        projectMigrationJobService,
        projectMigrationConfiguration.Value,
        userAuthService,
        tenantInfoService,
        projectService)
    {
        _platformConfiguration = platformConfigOptions.Value;
    }

    /// <summary>
    /// The tenant and project checks, the per-run context, the export chain and then the finishing
    /// chain must run in this order. Every processor receives the same exportJob and context
    /// instance, so state written by one processor is visible to the ones after it.
    /// </summary>
    public async Task<BackgroundTaskResult> ExecuteAsync(ProjectMigrationBackgroundTaskArgs args, ProjectMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        var exportJob = args.ProjectMigrationJob;
        Logger.LogInformation("{HandlerName} started. Project Export Job Details: {ExportJob}", HandlerName, exportJob);

        // The scope lives until the method returns, so processors resolved from it in both chains
        // share its scoped services, including the operation context set up here.
        using var scope = ServiceScopeFactory.CreateScope();
        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();
        operationContextAccessor.OperationContext.WithTenant(exportJob.TenantId);
        operationContextAccessor.OperationContext.WithProject(exportJob.ProjectId);
        operationContextAccessor.OperationContext.WithProjectMigration();
        operationContextAccessor.OperationContext.WithProjectMigrationJob(exportJob);

        // A missing tenant or project cancels the job rather than failing it. The handler returns
        // before any temp directory or processor is created, so neither chain runs.
        if (!await CheckIfTenantExists(exportJob.TenantId))
        {
            var errorMessage = $"Error Code: {ApplicationErrorCode.ProjectMigrationUnknownTenant}, cannot execute Project Export Job, Unknown Tenant, TenantId: {exportJob.TenantId}";
            await UpdateStatusToCancelled(exportJob, errorMessage, HandlerName);
            Logger.LogInformation("{HandlerName} finished.", HandlerName);
            return BackgroundTaskResult.Ok;
        }

        if (!await CheckIfProjectExists(exportJob.ProjectId))
        {
            var errorMessage = $"Error Code: {ApplicationErrorCode.ProjectMigrationProjectNotExists}, cannot execute Project Export Job, Project does not exist, Project Id: {exportJob.ProjectId}, TenantId: {exportJob.TenantId}";
            await UpdateStatusToCancelled(exportJob, errorMessage, HandlerName);
            Logger.LogInformation("{HandlerName} finished.", HandlerName);
            return BackgroundTaskResult.Ok;
        }

        // The job directory depends only on the job id. Each execution adds a fresh GUID
        // subdirectory for working files, while the package file is placed directly in the job
        // directory.
        var jobDirectory = Path.Combine(Path.GetTempPath(), $"TMH-{exportJob.Id.ToString()}");
        var currentExecutionTempDirectory = Path.Combine(jobDirectory, Guid.NewGuid().ToString());

        // The manifest starts with empty and zero values, and the schema version is the first
        // entry of the supported versions list. This method fills in only the package name and
        // project details.
        var context = new ProjectMigrationBackgroundTaskContext
        {
            MigrationJobTempDirectory = currentExecutionTempDirectory,
            Manifest = new ManifestDto
            {
                ObjectCountDetails = new ObjectCountsDto(),
                PackageName = string.Empty,
                ChunkSize = 0,
                PackageSize = 0,
                ProjectDetails = new ProjectDto(),
                SchemaVersion = ProjectMigrationSchemaHelper.SupportedVersions.First(),
                TMPackageId = exportJob.Id
            }
        };

        try
        {
            // Tenant and user context are added inside the try, so a failure here is recorded on
            // the context and the finishing processors still run.
            await AddTenantContext(operationContextAccessor, exportJob);
            await AddUserContext(operationContextAccessor, exportJob);

            operationContextAccessor.OperationContext.WithProject(exportJob.ProjectId);

            await UpdateExecutionStarted(exportJob);

            //Set Manifest Project Info
            var projectDto = await ProjectService.GetByIdAsync(exportJob.ProjectId);
            // For prefix "TP" and name "A/B" the package becomes "TP_A_B_<timestamp>.tmh" inside
            // the job directory. The manifest keeps only the file name, not the path.
            context.PackageFileFullName = Path.Combine(jobDirectory, GetPackageFileName(projectDto));
            context.Manifest.PackageName = Path.GetFileName(context.PackageFileFullName);
            context.Manifest.ProjectDetails.Name = projectDto.Name;
            context.Manifest.ProjectDetails.Prefix = projectDto.ProjectPrefix;
            context.Manifest.ProjectDetails.Description = projectDto.Description;

            // A failure before this line means the working directory was never created by the time
            // the finishing processors run.
            FileSystemHelper.CreateDirectory(context.MigrationJobTempDirectory);

            var exportProcessors = GetExportProcessors(scope.ServiceProvider, exportJob);
            // Processors run one at a time in list order. The first one that throws stops the rest
            // and sends control to the catch.
            foreach (var processor in exportProcessors)
            {
                await processor.Process(exportJob, context);
            }
        }
        catch (Exception e)
        {
            // Setting IsError lets the finishing processors and UpdateFinalStatus tell a failed
            // export from a successful one.
            context.IsError = true;
            context.ErrorMessage = e.GetDetails(5000);
            Logger.LogError("{ErrorMessage}",context.ErrorMessage);
        }
        finally
        {
            // These run after success and failure alike, in list order. Because they sit outside
            // the catch, an exception from one skips the processors after it and the final status
            // update.
            var exportFinishProcessors = GetExportFinishProcessors(scope.ServiceProvider);
            foreach (var processor in exportFinishProcessors)
            {
                await processor.Process(exportJob, context);
            }
            await UpdateFinalStatus(exportJob, context);
        }
        Logger.LogInformation("{HandlerName} finished.", HandlerName);
        return BackgroundTaskResult.Ok;
    }
    private static string GetPackageFileName(TestManagement.Abstractions.DTOs.ProjectDto projectDto)
    {
        // The UTC timestamp goes down to ten-thousandths of a second and uses the invariant
        // culture, so the digits do not depend on the server locale.
        var timestamp = DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_ffff", CultureInfo.InvariantCulture);
        // Characters that are not valid in a file name are replaced in prefix and name.
        var fileName = $"{ToFileNamePart(projectDto.ProjectPrefix)}_{ToFileNamePart(projectDto.Name)}_{timestamp}.tmh";
        return fileName;
    }
    private static string ToFileNamePart(string value)
    {
        var invalidChars = Path.GetInvalidFileNameChars();
        // A null value becomes an empty part. Backslash is replaced explicitly because it is not
        // in the invalid-character list on every platform, so names come out the same on all
        // servers. For example, "Q\1" becomes "Q_1".
        return new string((value ?? string.Empty).Select(c => invalidChars.Contains(c) || c == '\\' ? '_' : c).ToArray());
    }
    /// <summary>
    /// Builds the chain in a fixed order. Entity exporters come first. Assignment exporters are
    /// added only when both linked entity types are exported. Attachments follow. With only test
    /// cases and requirements enabled, the chain is test cases, test steps, requirements,
    /// requirement–test case assignments, manifest and package.
    /// </summary>
    private static List<IProjectMigrationProcessor> GetExportProcessors(IServiceProvider serviceProvider,
        ProjectMigrationJobDto migrationJob)
    {
        var exportProjectPackageProcessors = new List<IProjectMigrationProcessor>();

        var exportOptions = ProjectMigrationHelper.GetProjectExportJobOptions(migrationJob);

        // Test steps are exported only together with test cases; no separate option controls them.
        if (exportOptions.ExportTestCases)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportTestCasesProcessor>>());

            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportTestStepsProcessor>>());
        }

        if (exportOptions.ExportRequirements)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportRequirementsProcessor>>());
        }

        if (exportOptions.ExportTestSets)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportTestSetsProcessor>>());
        }

        if (exportOptions.ExportObjectLabels)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportObjectLabelsProcessor>>());
        }

        if (exportOptions.ExportCustomFieldValues)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportCustomFieldValuesProcessor>>());
        }

        if (exportOptions.ExportTestCases && exportOptions.ExportTestSets)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportTestSetTestCaseAssignmentsProcessor>>());
        }

        if (exportOptions.ExportTestCases && exportOptions.ExportRequirements)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportRequirementTestCaseAssignmentsProcessor>>());

        }

        if (exportOptions.ExportAttachments)
        {
            exportProjectPackageProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportAttachmentsProcessor>>());
        }

        // The manifest and package processors are always appended, and last, so they run after
        // every data exporter has contributed to the context.
        exportProjectPackageProcessors.Add(
            serviceProvider.GetRequiredService<IProjectMigrationProcessor<ExportManifestProcessor>>());

        exportProjectPackageProcessors.Add(
            serviceProvider.GetRequiredService<IProjectMigrationProcessor<ExportProjectPackageProcessor>>());

        return exportProjectPackageProcessors;
    }

    /// <summary>
    /// Notification and temp file deletion are always included, in that order. The email processor
    /// is appended only when platform integration is disabled.
    /// </summary>
    private List<IProjectMigrationProcessor> GetExportFinishProcessors(IServiceProvider serviceProvider)
    {
        var exportFinishProcessors = new List<IProjectMigrationProcessor>()
        {
            serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportNotificationProcessor>>(),
            serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<DeleteTempFilesProcessor>>()
        };

        // If exists, ExportSendEmailProcessor must be the last processor.
        if (!_platformConfiguration.IsPlatformIntegrationEnabled())
        {
            exportFinishProcessors.Add(serviceProvider
                .GetRequiredService<IProjectMigrationProcessor<ExportSendEmailProcessor>>());
        }

        return exportFinishProcessors;
    }
}
