/*
 * Exports a project's custom field values to JSON batch files in the migration job's temporary
 * directory. Process marks the job as export in progress, then runs the export and logs and
 * rethrows any failure. The export opens one service scope and creates the target folder. It then
 * pages through values for test cases, test sets and requirements in that order, skipping any type
 * the job options leave out. Each non-empty page becomes its own numbered file, and the sum of all
 * exported rows is added to the shared manifest's custom field value count.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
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
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using CustomFieldValueDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.CustomFieldValueDto;
using MigrationCustomFieldValueDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.CustomFieldValueDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportCustomFieldValuesProcessor :
    ExportProcessorBase<ExportCustomFieldValuesProcessor>, IProjectMigrationProcessor<ExportCustomFieldValuesProcessor>
{
    /// <summary>
    /// Format arguments are the lower-cased object type name and the 1-based batch index, for
    /// example customfieldvalues-testcase-2.json for the second test case page.
    /// </summary>
    private const string FileNameTemplate = "customfieldvalues-{0}-{1}.json";

    public ExportCustomFieldValuesProcessor(
        IProjectExportUtilities<ExportCustomFieldValuesProcessor> exportUtilities) : base(exportUtilities)
    {
    }

    protected override string MigrationStepName => nameof(ExportCustomFieldValuesProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);
        // The status is set before any export work, so the job shows as in progress even if the
        // export then fails.
        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ExportInProgress
        });
        try
        {
            await ExportCustomFieldValuesInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
            // Rethrowing after logging lets the caller see the failure, and the finished message
            // below is logged only on success.
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    #region PrivateMethods

    /// <summary>
    /// Returns a completed zero count when test cases are excluded, so the caller can sum all three
    /// results without extra checks.
    /// </summary>
    private Task<int> ExportTestCaseCustomFieldValuesAsync(ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context,
        ICustomFieldValueService customFieldValueService, string directoryPath)
    {
        return options.ExportTestCases
            ? ExportCustomFieldValuesInternalAsync(ObjectType.TestCase, migrationJob, context, customFieldValueService,
                directoryPath)
            : Task.FromResult(0);
    }

    private Task<int> ExportTestSetCustomFieldValuesAsync(ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context,
        ICustomFieldValueService customFieldValueService, string directoryPath)
    {
        return options.ExportTestSets
            ? ExportCustomFieldValuesInternalAsync(ObjectType.TestSet, migrationJob, context, customFieldValueService,
                directoryPath)
            : Task.FromResult(0);
    }

    private Task<int> ExportRequirementCustomFieldValuesAsync(ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context,
        ICustomFieldValueService customFieldValueService, string directoryPath)
    {
        return options.ExportRequirements
            ? ExportCustomFieldValuesInternalAsync(ObjectType.Requirement, migrationJob, context,
                customFieldValueService, directoryPath)
            : Task.FromResult(0);
    }

    private async Task ExportCustomFieldValuesInternalAsync(ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context)
    {
        var options = ProjectMigrationHelper.GetProjectExportJobOptions(migrationJob);
        // The scope lives for the whole method, so all three object types share the same resolved
        // service instance.
        using var scope = ServiceScopeFactory.CreateScope();
        var customFieldValueService = scope.ServiceProvider.GetRequiredService<ICustomFieldValueService>();

        var directoryPath =
            Path.Combine(context.MigrationJobTempDirectory, "objects", "customfieldvalues");
        // The directory must exist before the per-batch FileStreams are opened in Create mode.
        FileSystemHelper.CreateDirectory(directoryPath);
        var testCaseCustomFieldValuesCount =
            await ExportTestCaseCustomFieldValuesAsync(options, migrationJob, context, customFieldValueService,
                directoryPath);
        var testSetLabelCustomFieldValuesCount =
            await ExportTestSetCustomFieldValuesAsync(options, migrationJob, context, customFieldValueService,
                directoryPath);
        var requirementLabelCustomFieldValuesCount =
            await ExportRequirementCustomFieldValuesAsync(options, migrationJob, context, customFieldValueService,
                directoryPath);
        var totalCountLabelCustomFieldValuesCount = testCaseCustomFieldValuesCount +
                                                    testSetLabelCustomFieldValuesCount +
                                                    requirementLabelCustomFieldValuesCount;
        // Uses += rather than assignment, so the manifest count grows by this export's total on
        // top of any value it already holds.
        context.Manifest.ObjectCountDetails.CustomFieldValues += totalCountLabelCustomFieldValuesCount;
        Logger.LogInformation(
            "No. of Custom Field Values exported: {CustomFieldValuesCount} for Export Job: {ProjectExportJob}",
            totalCountLabelCustomFieldValuesCount, migrationJob.ToString());
    }

    /// <summary>
    /// Pages through one object type, ordered by Id so that Skip/Top windows do not overlap or skip
    /// rows between requests. Example with a batch size of 500 and TotalItems of 1200: requests
    /// skip 0, 500 and 1000, write files 1 to 3, and stop once recordsFetched reaches 1200.
    /// </summary>
    private async Task<int> ExportCustomFieldValuesInternalAsync(ObjectType objectType,
        ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context,
        ICustomFieldValueService customFieldValueService, string directoryPath)
    {
        // Starts at 1 and grows only when a file is written, so file numbers stay consecutive.
        var batchIndex = 1;
        // Serves both as the Skip offset for the next request and as the returned count.
        var recordsFetched = 0;
        PagingModel<CustomFieldValueDto> customFieldValues;

        do
        {
            var requestModel = new CustomFieldValueFilteredRequestModel
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize,
                ObjectType = objectType
            };
            // Reset on every pass so that, if the wrapped call below never assigns it, the
            // null-conditional comparison in the loop condition yields false and the loop ends
            // rather than reusing the previous page.
            customFieldValues = null!;

            // The fetch-and-write body is wrapped in a lambda and passed to IfThrowsAsync together
            // with a predicate selecting retryable exceptions.
            await ((Func<Task>)(async () =>
            {
                customFieldValues = await customFieldValueService.GetFilteredAsync(requestModel);

                // Empty or missing pages write no file and leave both counters unchanged.
                if (customFieldValues?.Items?.Any() == true)
                {
                    var sourceFile = Path.Combine(directoryPath,
                        string.Format(CultureInfo.InvariantCulture, FileNameTemplate, objectType.ToString().ToLower(),
                            batchIndex));
                    // FileMode.Create overwrites any file left by an earlier run with the same
                    // batch name.
                    await using var fileStream = new FileStream(sourceFile, FileMode.Create, FileAccess.ReadWrite);
                    await using var sw = new StreamWriter(fileStream);
                    // Maps the service DTOs to the migration DTO type, which the using aliases
                    // separate from the service DTO of the same name.
                    var result = Mapper.Map<IEnumerable<MigrationCustomFieldValueDto>>(customFieldValues.Items);
                    var customFieldValuesDto = new CustomFieldValuesDto
                    {
                        CustomFieldValues = result
                    };
                    // Serialization receives the manifest's schema version, so the batch files
                    // follow the same version recorded in the manifest.
                    await sw.WriteAsync(SerializeObject(customFieldValuesDto, context.Manifest.SchemaVersion));
                    await sw.FlushAsync();

                    // Advances by the number of rows actually returned rather than by the
                    // requested Top, so a short final page ends the loop exactly at TotalItems.
                    recordsFetched += customFieldValues.Items.Count();
                    batchIndex++;
                }
            })).IfThrowsAsync(Logger, ex => ex.IsAnyRetryableException());
        } while (customFieldValues?.TotalItems > recordsFetched);

        return recordsFetched;
    }

    #endregion
}
