/*
 * Exports a project's test-set-to-test-case assignments into numbered JSON batch files under the
 * job's temp directory. Process marks the migration job in progress, runs the export, and logs and
 * rethrows any failure. The export pages through the test set service ordered by Id, using the
 * running count of fetched records as the Skip offset. It maps each non-empty page to export DTOs
 * and writes that page to its own file. Paging stops once TotalItems no longer exceeds the fetched
 * count, and the total is then added to the manifest's object counts.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export
{
    public class ExportTestSetTestCaseAssignmentsProcessor : ExportProcessorBase<ExportTestSetTestCaseAssignmentsProcessor>,
        IProjectMigrationProcessor<ExportTestSetTestCaseAssignmentsProcessor>
    {
        /// <summary>
        /// The batch index fills the placeholder, so the first page goes to
        /// testsettestcaseassignments-0.json, the next to testsettestcaseassignments-1.json, and so
        /// on.
        /// </summary>
        private const string FileNameTemplate = "testsettestcaseassignments-{0}.json";

        public ExportTestSetTestCaseAssignmentsProcessor(IProjectExportUtilities<ExportTestSetTestCaseAssignmentsProcessor> exportUtilities) : base(exportUtilities)
        {
        }

        protected override string MigrationStepName => nameof(ExportTestSetTestCaseAssignmentsProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);
            // This status update runs before the try block, so an exception thrown here skips the
            // error log below and reaches the caller directly.
            await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.InProgress
            });

            try
            {
                await ExportTestSetTestCaseAssignmentsInternalAsync(migrationJob, migrationTaskContext);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
                // Rethrowing lets the caller see the failure, and the finished message below is
                // then never logged.
                throw;
            }

            Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
        }

        private async Task ExportTestSetTestCaseAssignmentsInternalAsync(ProjectMigrationJobDto migrationJob,
            ProjectMigrationBackgroundTaskContext context)
        {
            // Services resolved from this scope live until the method returns, which covers every
            // page of the loop.
            using var scope = ServiceScopeFactory.CreateScope();
            var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
            var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "testsettestcaseassignments");
            // isOverwritten: true is meant to keep leftovers of an earlier run from mixing with this
            // run's numbered batch files.
            FileSystemHelper.CreateDirectory(directoryPath, isOverwritten: true);

            // recordsFetched serves as both the Skip offset of the next request and the final
            // exported count.
            var recordsFetched = 0;
            var batchIndex = 0;

            while (true)
            {
                // The fixed "Id ASC" ordering keeps Skip-based pages consistent from one request
                // to the next.
                var requestModel = new TestSetTestCaseAssignmentsRequestModel()
                {
                    ProjectId = migrationJob.ProjectId,
                    OrderBy = "Id ASC",
                    Skip = recordsFetched,
                    Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize
                };

                PagingModel<TestManagement.Abstractions.DTOs.TestSetTestCaseAssignmentDto> testSetTestCaseAssignments = null;
                // The fetch and the file write are retried together. The counters advance only
                // after a write completes, so a retried attempt asks for the same Skip and
                // rewrites the same batch file.
                await Retry.IfThrowsAsync(
                    async () =>
                    {
                        testSetTestCaseAssignments = await testSetService.GetAllTestSetTestCaseAssignmentsAsync(requestModel);

                        if (testSetTestCaseAssignments?.Items?.Any() == true)
                        {
                            var filePath = Path.Combine(directoryPath,
                                string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex));

                            // FileMode.Create truncates an existing file, so a retried batch
                            // replaces any partial output.
                            await using var fs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                            await using var streamWriter = new StreamWriter(fs);

                            var testSetTestCaseAssignmentDtos = Mapper.Map<IEnumerable<Abstractions.DTOs.TestSetTestCaseAssignmentDto>>(testSetTestCaseAssignments.Items);

                            var exportedObject = new TestSetTestCaseAssignmentsDto
                            {
                                TestSetTestCaseAssignments = testSetTestCaseAssignmentDtos
                            };
                            await streamWriter.WriteAsync(SerializeObject(exportedObject, context.Manifest.SchemaVersion));
                            await streamWriter.FlushAsync();

                            // With a batch size of 500 and 1200 total items, the pages hold 500,
                            // 500 and 200 records. recordsFetched then reads 500, 1000 and 1200,
                            // and the files are numbered 0 to 2.
                            recordsFetched += testSetTestCaseAssignments.Items.Count();
                            batchIndex++;
                        }
                    },
                    Logger,
                    ex => ex.IsAnyRetryableException());

                // A null response or a null TotalItems makes the comparison false, so the loop
                // also ends in those cases.
                if (!(testSetTestCaseAssignments?.TotalItems > recordsFetched))
                {
                    break;
                }
            }

            // Adding rather than assigning keeps any count already recorded in the manifest.
            context.Manifest.ObjectCountDetails.TestSetTestCaseAssignments += recordsFetched;
            Logger.LogInformation("No. of TestSetTestCaseAssignments exported: {TestSetTestCaseAssignmentCount} for Export Job: {ExportJob}",
                recordsFetched, migrationJob.ToString());
        }
    }
}
