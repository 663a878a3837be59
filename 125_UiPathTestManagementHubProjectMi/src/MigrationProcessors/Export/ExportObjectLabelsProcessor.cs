/*
 * Exports a project's object labels to JSON files in the job's temp directory. Process marks the
 * job as running, runs the export, and logs and rethrows any failure. For each object type enabled
 * in the job options (test cases, test sets, requirements), the export pages through the label
 * service in fixed-size batches and writes each non-empty page to its own file, named by type and
 * batch number. The three types run in sequence and share one service scope, one label service and
 * one output directory. Their counts are summed and added to the manifest's ObjectLabels count.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using TestManagementObjectLabelDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.ObjectLabelDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportObjectLabelsProcessor: ExportProcessorBase<ExportObjectLabelsProcessor>, IProjectMigrationProcessor<ExportObjectLabelsProcessor>
{
    /// <summary>
    /// The format arguments are the lower-cased object type and the 1-based batch index, for
    /// example "objectlabels-testcase-1.json" for the first test case page.
    /// </summary>
    private const string FileNameTemplate = "objectlabels-{0}-{1}.json";
    public ExportObjectLabelsProcessor(IProjectExportUtilities<ExportObjectLabelsProcessor> exportUtilities): base(exportUtilities)
    {
    }

    protected override string MigrationStepName => $"ExportObjectLabelsProcessor";

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id, Status = MigrationJobStatus.Running});

        try
        {
            await ExportObjectLabelsInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
            // Unlike the notification step, the failure is rethrown after logging, so the caller
            // sees it.
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    /// <summary>
    /// Each of the three wrappers returns 0 without calling the service when its option is off, so
    /// the total below counts only enabled types.
    /// </summary>
    private async Task<int> ExportTestCaseLabelsAsync(ProjectExportJobOptionsDto options, ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context, IObjectLabelService objectLabelService, string directoryPath)
    {
        if (options.ExportTestCases)
        {
            return await ExportObjectLabelsInternalAsync(ObjectType.TestCase, migrationJob, context, objectLabelService, directoryPath);
        }

        return 0;
    }

    private async Task<int> ExportTestSetLabelsAsync(ProjectExportJobOptionsDto options, ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context, IObjectLabelService objectLabelService, string directoryPath)
    {
        if (options.ExportTestSets)
        {
            return await ExportObjectLabelsInternalAsync(ObjectType.TestSet, migrationJob, context, objectLabelService, directoryPath);
        }

        return 0;
    }

    private async Task<int> ExportRequirementLabelsAsync(ProjectExportJobOptionsDto options, ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context, IObjectLabelService objectLabelService, string directoryPath)
    {
        if (options.ExportRequirements)
        {
            return await ExportObjectLabelsInternalAsync(ObjectType.Requirement, migrationJob, context, objectLabelService, directoryPath);
        }

        return 0;
    }

    private async Task ExportObjectLabelsInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        // 1. Export selected ObjectTypes - TestCase, TestSet and/or Requirements
        // 2. Fetch and write to disk in batches
        var options = ProjectMigrationHelper.GetProjectExportJobOptions(migrationJob);
        // The scope lives until the method returns, because the label service resolved from it is
        // used by all three type exports.
        using var scope = ServiceScopeFactory.CreateScope();
        var objectLabelService = scope.ServiceProvider.GetRequiredService<IObjectLabelService>();
        var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "objectlabels");
        // Every label file goes under objects/objectlabels inside the job's temp directory.
        FileSystemHelper.CreateDirectory(directoryPath, true);

        // The types run one after another; their file names differ in the type segment, so each
        // type can restart batch numbering at 1 without overwriting another type's files.
        var testCaseLabelsCount = await ExportTestCaseLabelsAsync(options, migrationJob, context, objectLabelService, directoryPath);
        var testSetLabelsCount = await ExportTestSetLabelsAsync(options, migrationJob, context, objectLabelService, directoryPath);
        var requirementLabelsCount = await ExportRequirementLabelsAsync(options, migrationJob, context, objectLabelService, directoryPath);

        var totalCountLabelsCount = testCaseLabelsCount + testSetLabelsCount + requirementLabelsCount;
        // The total is added to, not assigned over, whatever count the manifest already holds.
        context.Manifest.ObjectCountDetails.ObjectLabels += totalCountLabelsCount;
        Logger.LogInformation("No. of ObjectLabels exported: {ObjectLabelCount} for Export Job: {ExportJob}", totalCountLabelsCount, migrationJob.ToString());
    }

    /// <summary>
    /// Pages by offset: Skip is the number of labels fetched so far and Top is the configured batch
    /// size, with a fixed Id order so that successive pages step through one sequence. For example,
    /// 250 labels with a batch size of 100 give pages of 100, 100 and 50, files 1 to 3, and a
    /// return value of 250.
    /// </summary>
    private async Task<int> ExportObjectLabelsInternalAsync(
        ObjectType objectType,
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context,
        IObjectLabelService objectLabelService,
        string directoryPath
    )
    {
        var batchIndex = 1;
        var recordsFetched = 0;

        while (true)
        {
            var requestModel = new ObjectLabelsRequestModel()
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize,
                ObjectType = objectType,
            };

            PagingModel<TestManagementObjectLabelDto>? objectLabels = null;

            // Unlike the notification publish, this retry call passes an exception filter to the
            // helper.
            await Retry.IfThrowsAsync(
                async () =>
                {
                    objectLabels = await objectLabelService.GetFilteredAsync(requestModel);
                }, 
                Logger,
                ex => ex.IsAnyRetryableException()
            );

            // A file is written only for a non-empty page, and the count grows by the items
            // actually returned, which on the last page can be fewer than Top.
            if (objectLabels?.Items?.Any() == true)
            {
                recordsFetched += objectLabels.Items.Count();
                // The post-increment uses the current index for this file name and advances it for
                // the next page.
                var filePath = Path.Combine(directoryPath, string.Format(CultureInfo.InvariantCulture, FileNameTemplate, objectType.ToString().ToLower(), batchIndex++));
                // FileMode.Create replaces any existing file with the same name.
                using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                using var fileWriter = new StreamWriter(fileStream);

                var objectLabelsExport = Mapper.Map<IEnumerable<ObjectLabelDto>>(objectLabels.Items);
                var writeTask = new ObjectLabelsDto { ObjectLabels = objectLabelsExport };

                // Serialization uses the manifest's schema version, which is handed to the
                // contract resolver.
                await fileWriter.WriteAsync(SerializeObject(writeTask, context.Manifest.SchemaVersion));
            }

            // The loop ends when no result came back or the fetched count reaches the reported
            // total; in the 250-label example this happens after the third page, because 250 <=
            // 250.
            if (objectLabels == null || objectLabels.TotalItems <= recordsFetched)
            {
                break;
            }
        }

        return recordsFetched;
    }
}
