/*
 * Exports all test cases of a migration job's project into numbered JSON batch files under the
 * job's temporary directory. Process first marks the job as export-in-progress, then runs the
 * paging loop, logging and rethrowing any failure. The loop requests pages ordered by Id
 * ascending, one page per attempt, and retries on retryable exceptions. For each non-empty page it
 * optionally clears automation fields, maps the items to migration DTOs and writes them serialized
 * with the manifest's schema version. The number written is then added to the manifest's test case
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using TestCaseDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseDto;
using MigrationTestCaseDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.TestCaseDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportTestCasesProcessor : ExportProcessorBase<ExportTestCasesProcessor>, IProjectMigrationProcessor<ExportTestCasesProcessor>
{
    /// <summary>
    /// The placeholder takes the 1-based batch index, giving testcases-1.json, testcases-2.json and
    /// so on.
    /// </summary>
    private const string FileNameTemplate = "testcases-{0}.json";

    public ExportTestCasesProcessor(IProjectExportUtilities<ExportTestCasesProcessor> exportUtilities) : base(exportUtilities)
    {
    }

    protected override string MigrationStepName => nameof(ExportTestCasesProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        // This status update runs before the try block, so a failure here skips this step's error
        // log and propagates directly.
        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ExportInProgress
        });

        try
        {
            await ExportTestCasesInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails(int.MaxValue));
            // A bare throw keeps the original stack trace, and the caller still sees the step fail
            // after it is logged.
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    private async Task ExportTestCasesInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
        var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "testcases");
        FileSystemHelper.CreateDirectory(directoryPath, true);

        // Both counters change only at the end of a successful attempt, so a retried attempt
        // repeats the same Skip and the same file name.
        var batchIndex = 1;
        var recordsFetched = 0;

        while (true)
        {
            // A fixed Id order keeps Skip-based paging stable from one request to the next.
            var requestModel = new TestCasesFilterRequestModel
            {
                ProjectId = migrationJob.ProjectId,
                OrderBy = "Id ASC",
                Skip = recordsFetched,
                Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize
            };

            // Reset on each pass so that a null service result is detected below and ends the
            // loop.
            PagingModel<TestCaseDto> testCases = null;
            await Retry.IfThrowsAsync(async () =>
            {
                testCases = await testCaseService.GetFilteredTestCasesAsync(requestModel);

                // An empty or null page writes no file and leaves both counters unchanged.
                if (testCases?.Items?.Any() != true)
                {
                    return;
                }

                SetAutomationInformation(migrationJob, testCases);

                // The counter advances only after a non-empty page is written, so file numbers stay
                // contiguous from 1; invariant culture keeps the number format independent of the
                // host locale.
                var filePath = Path.Combine(directoryPath, string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex));

                // FileMode.Create truncates an existing file, so a retry that fails partway
                // through a write is overwritten by the next attempt.
                using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                using var streamWriter = new StreamWriter(fileStream);

                // The items are mapped after SetAutomationInformation, so any cleared fields carry
                // over into the exported DTOs.
                var testCasesDto = Mapper.Map<IEnumerable<MigrationTestCaseDto>>(testCases.Items);
                var testCasesOutputDto = new TestCasesDto { TestCases = testCasesDto };
                await streamWriter.WriteAsync(SerializeObject(testCasesOutputDto, context.Manifest.SchemaVersion));
                await streamWriter.FlushAsync();

                recordsFetched += testCases.Items.Count();
                batchIndex++;
            }, Logger, ex => ex.IsAnyRetryableException());

            // With a batch size of 100 and TotalItems of 250, pages of 100, 100 and 50 are
            // written, and the loop stops once recordsFetched reaches 250, after testcases-3.json.
            if (testCases == null || testCases.TotalItems <= recordsFetched)
            {
                break;
            }
        }

        // Adds to the manifest's existing test case count rather than replacing it.
        context.Manifest.ObjectCountDetails.TestCases += recordsFetched;
        Logger.LogInformation("No. of test cases exported: {TestCaseCount} for Export Job: {ExportJob}", recordsFetched, migrationJob.ToString());
    }

    /// <summary>
    /// Changes the fetched items in place. When the job options exclude automation information, it
    /// clears the automation id, project name and test case name on every item on the page.
    /// </summary>
    private static void SetAutomationInformation(ProjectMigrationJobDto migrationJob, PagingModel<TestCaseDto> testCases)
    {
        var exportJobOptions = ProjectMigrationHelper.GetProjectExportJobOptions(migrationJob);
        if (!exportJobOptions.IncludeAutomationInformation)
        {
            testCases.Items.ForEach(testCase =>
            {
                testCase.AutomationId = default;
                testCase.AutomationProjectName = null;
                testCase.AutomationTestCaseName = null;
            });
        }
    }
}
