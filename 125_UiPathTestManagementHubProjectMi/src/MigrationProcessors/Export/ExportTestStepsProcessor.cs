/*
 * Exports every test step of the job's project into numbered JSON batch files under the job's
 * temporary directory. Process marks the job InProgress, runs the export, and logs and rethrows
 * any failure. The export loop requests pages ordered by Id, using the running count of fetched
 * rows as the Skip offset and the configured batch size as Top, and retries a fetch on retryable
 * exceptions. Each non-empty page is mapped to migration DTOs and serialized with the manifest's
 * schema version. The final count is added to the shared manifest, so later steps that read the
 * context see it.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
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
using static UiPath.TestManagementHub.Common.Database.DatabaseExtensions;
using static UiPath.TestManagementHub.Common.Extensions.FrameworkExtensions;
using TestStepDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.TestStepDto;
using TestManagementTestStepDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestStepDto;
namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportTestStepsProcessor(IProjectExportUtilities<ExportTestStepsProcessor> exportUtilities)
    : ExportProcessorBase<ExportTestStepsProcessor>(exportUtilities), IProjectMigrationProcessor<ExportTestStepsProcessor>
{
    /// <summary>
    /// The placeholder takes the 1-based batch index, giving teststeps-1.json, teststeps-2.json and
    /// so on.
    /// </summary>
    private const string FileNameTemplate = "teststeps-{0}.json";
    
    protected override string MigrationStepName => nameof(ExportTestStepsProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        // The InProgress status is set before any export work, and nothing here changes it on
        // failure.
        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.InProgress,
        });

        try
        {
            await ExportTestStepsInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
            // A bare throw keeps the original stack trace and leaves failure handling to the
            // caller.
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }
    
    private async Task ExportTestStepsInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var testStepService = scope.ServiceProvider.GetRequiredService<ITestStepService>();

        // Batch files go to objects/teststeps inside the job's temporary directory.
        var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "teststeps");
        FileSystemHelper.CreateDirectory(directoryPath, true);

        var batchIndex = 1;
        var recordsFetched = 0;
        PagingModel<TestManagementTestStepDto>? testSteps;

        do
        {
            // Ordering by Id keeps page boundaries stable between calls, so each Skip offset
            // continues where the previous page ended. With a batch size of 500 and 1200 rows, the
            // offsets are 0, 500 and 1000, three files are written, and the loop stops because
            // 1200 > 1200 is false.
            var requestModel = new TestStepsRequestModel
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize
            };

            // Clearing the result means the checks below only see this iteration's fetch. A null
            // result ends the loop, because a lifted comparison against null is false.
            testSteps = null;

            await Retry.IfThrowsAsync(async () =>
            {
                testSteps = await testStepService.GetFilteredAsync(requestModel);
            }, Logger, ex => ex.IsAnyRetryableException());

            // An empty page writes no file and does not advance batchIndex, so file numbers stay
            // contiguous.
            if (testSteps?.Items?.Any() == true)
            {
                recordsFetched += testSteps.Items.Count();
                var outputFilePath = Path.Combine(directoryPath, string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex++));
                // FileMode.Create overwrites any existing file with the same name.
                using var fileStream = new FileStream(outputFilePath, FileMode.Create, FileAccess.ReadWrite);
                using var streamWriter = new StreamWriter(fileStream);

                var testStepsDto = new TestStepsDto
                {
                    TestSteps = Mapper.Map<IEnumerable<TestStepDto>>(testSteps.Items)
                };

                await streamWriter.WriteAsync(SerializeObject(testStepsDto, context.Manifest.SchemaVersion));
            }

        } while (testSteps?.TotalItems > recordsFetched);
        
        // The count is added to the value already in the manifest rather than replacing it.
        context.Manifest.ObjectCountDetails.TestSteps += recordsFetched;

        Logger.LogInformation(
                "No. of test steps exported: {TestStepCount} for Export Job: {ExportJob}",
                recordsFetched,
                migrationJob.ToString());
    }
}
