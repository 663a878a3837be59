/*
 * Exports one project's test sets into numbered JSON files as a step of a migration job. Process
 * first marks the job as exporting test sets, then runs the export, logging and rethrowing any
 * failure. The export pages through the test-set service in batches of the configured size. It
 * maps each page to migration DTOs, serializes it with the manifest's schema version and writes it
 * under the job's temp directory. Each page's fetch and write are retried together on retryable
 * exceptions, and the exported total is added to the manifest.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Database;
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
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using TestManagementTestSetDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestSetDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportTestSetsProcessor(IProjectExportUtilities<ExportTestSetsProcessor> exportUtilities)
    : ExportProcessorBase<ExportTestSetsProcessor>(exportUtilities),
        IProjectMigrationProcessor<ExportTestSetsProcessor>
{
    /// <summary>
    /// The placeholder takes the batch index, which starts at 1, giving testsets-1.json,
    /// testsets-2.json and so on.
    /// </summary>
    private const string FileNameTemplate = "testsets-{0}.json";

    protected override string MigrationStepName => nameof(ExportTestSetsProcessor);

    public async Task Process(
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext migrationTaskContext
    )
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        // The status update runs before the try block, so a failure here propagates without this
        // step's error log.
        await ProjectMigrationJobService.UpdateJobAsync(
            new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.TestSetsExportInProgress,
            }
        );

        try
        {
            await ExportTestSetsInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError(
                "Error in {MigrationStepName}: {ExceptionDetails}",
                MigrationStepName,
                ex.GetDetails()
            );
            // Rethrowing keeps the original stack trace for the caller and skips the "finished"
            // log.
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    private async Task ExportTestSetsInternalAsync(
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context
    )
    {
        // The scope and the test-set service resolved from it are disposed when the export method
        // returns.
        using var scope = ServiceScopeFactory.CreateScope();
        var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();

        var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "testsets");
        FileSystemHelper.CreateDirectory(directoryPath);

        // Should start with 1
        var batchIndex = 1;

        // Serves both as the Skip offset for the next page and as the final exported count.
        var recordsFetched = 0;

        while (true)
        {
            // Ordering by Id keeps page boundaries stable from one Skip offset to the next.
            var requestModel = new TestSetsRequestModel
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize,
            };

            PagingModel<TestManagementTestSetDto>? testSets = null;
            await Retry.IfThrowsAsync(
                async () =>
                {
                    testSets = await testSetService.GetAsync(requestModel);

                    // An empty page writes no file and leaves both counters unchanged.
                    if (testSets?.Items?.Any() == true)
                    {
                        var filePath = Path.Combine(
                            directoryPath,
                            string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex)
                        );
                        // FileMode.Create truncates any existing file, so a retried batch
                        // overwrites its partial output.
                        await using FileStream outputStream = new FileStream(
                            filePath,
                            FileMode.Create,
                            FileAccess.ReadWrite
                        );
                        await using StreamWriter writer = new StreamWriter(outputStream);
                        var testSetsDto = Mapper.Map<IEnumerable<TestSetDto>>(testSets.Items);
                        await writer.WriteAsync(
                            SerializeObject(
                                new TestSetsDto { TestSets = testSetsDto },
                                context.Manifest.SchemaVersion
                            )
                        );
                        await writer.FlushAsync();

                        // Advanced only once the file is written, so a retry after a failed write
                        // asks for this page again and rewrites its file.
                        recordsFetched += testSets.Items.Count();
                        batchIndex++;
                    }
                },
                Logger,
                shouldRetry: ex => ex.IsAnyRetryableException()
            );

            // Stops when TotalItems is null or no longer above the records fetched. For example,
            // with 250 items and a batch size of 100, pages of 100, 100 and 50 are written, and
            // the loop ends once recordsFetched reaches 250.
            if (!(testSets?.TotalItems > recordsFetched))
            {
                break;
            }
        }

        // Adds to the manifest's existing count rather than replacing it.
        context.Manifest.ObjectCountDetails.TestSets += recordsFetched;
        Logger.LogInformation(
            "No. of test sets exported: {TestSetCount} for Export Job: {ExportJob}",
            recordsFetched,
            migrationJob.ToString()
        );
    }
}
