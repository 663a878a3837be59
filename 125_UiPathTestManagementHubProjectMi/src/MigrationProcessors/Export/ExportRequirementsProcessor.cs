/*
 * Exports a project's requirements as numbered JSON batch files under objects/requirements in the
 * migration job's temp directory. The job is marked Running first, then requirements are fetched
 * page by page in ascending Id order. Each non-empty page is mapped to the export DTO and
 * serialized with the manifest's schema version. The exported count is added to the manifest, and
 * any failure is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using TestManagementRequirementDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.RequirementDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportRequirementsProcessor(IProjectExportUtilities<ExportRequirementsProcessor> exportUtilities) 
    : ExportProcessorBase<ExportRequirementsProcessor>(exportUtilities), IProjectMigrationProcessor<ExportRequirementsProcessor>
{
    /// <summary>
    /// {0} is the batch number, starting at 1, so the first file is requirements-1.json.
    /// </summary>
    private const string FileNameTemplate = "requirements-{0}.json";

    protected override string MigrationStepName => nameof(ExportRequirementsProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", this.MigrationStepName);
        await this.ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.Running
        });

        try
        {
            await ExportRequirementsInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            // Only failures are logged here, and rethrowing keeps the original exception for the
            // caller; the finished message below is then not written.
            this.Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", this.MigrationStepName, ex.GetDetails());
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", this.MigrationStepName);
    }


    private async Task ExportRequirementsInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        // One scope and one requirement service serve every page of the loop.
        using var scope = this.ServiceScopeFactory.CreateScope();
        var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
        int recordsFetched;
        string directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "requirements");

        FileSystemHelper.CreateDirectory(directoryPath);

        int batchIndex = 1;
        recordsFetched = 0;

        PagingModel<TestManagementRequirementDto> requirements;
        // Paging trace: with TotalItems 250 and a batch size of 100, pages of 100, 100 and 50 are
        // written to files 1 to 3, and the loop stops once recordsFetched reaches 250.
        do
        {
            var requestModel = new RequirementsFilterRequestModel
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize
            };
            // Cleared so a page from the previous iteration cannot be written again; if nothing is
            // assigned, the null-conditional checks skip the write and end the loop.
            requirements = null;
            await Retry.IfThrowsAsync(async () => requirements = await requirementService.GetFilteredRequirementsAsync(requestModel), Logger, DatabaseExtensions.IsAnyRetryableException);

            if (requirements?.Items?.Any() == true)
            {
                // Skip advances by the number of items actually returned, not by the requested
                // batch size.
                recordsFetched += requirements.Items.Count();
                // batchIndex only increases when a file is written, so file numbers stay
                // consecutive.
                var filePath = Path.Combine(directoryPath, string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex++));
                // FileMode.Create replaces any existing file of the same name.
                using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                using var writer = new StreamWriter(fileStream);
                var dataRequirements = this.Mapper.Map<IEnumerable<RequirementDto>>(requirements.Items);
                var requirementDto = new RequirementsDto()
                {
                    Requirements = dataRequirements
                };
                await writer.WriteAsync(this.SerializeObject(requirementDto, context.Manifest.SchemaVersion));
            }
        }
        while (requirements?.TotalItems > recordsFetched);
        // Added with += to whatever the manifest's requirement count already holds, rather than
        // replacing it.
        context.Manifest.ObjectCountDetails.Requirements += recordsFetched;

        Logger.LogInformation("No. of requirements exported: {RequirementCount} for Export Job: {ExportJob}", recordsFetched, migrationJob.ToString());
    }
}
