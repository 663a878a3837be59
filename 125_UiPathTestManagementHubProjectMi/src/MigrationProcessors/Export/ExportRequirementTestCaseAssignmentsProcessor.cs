/*
 * Exports all requirement-to-test-case assignments of a migration job's project into numbered JSON
 * batch files under the job's temp directory. Process marks the job as Completing and then hands
 * off to a private routine. That routine resolves the requirement service from a fresh DI scope
 * and pages through the assignments in Id order. Each non-empty page is mapped to the migration
 * DTO shape, wrapped in a container and serialized with the manifest's schema version into its own
 * file. The number of records written is then added to the manifest's object counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Helper;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export
{
    public class ExportRequirementTestCaseAssignmentsProcessor : ExportProcessorBase<ExportRequirementTestCaseAssignmentsProcessor>, IProjectMigrationProcessor<ExportRequirementTestCaseAssignmentsProcessor>
    {
        /// <summary>
        /// {0} is the zero-based batch index, so the first page is written to
        /// requirementtestcaseassignments-0.json, the second to
        /// requirementtestcaseassignments-1.json, and so on.
        /// </summary>
        private const string FileNameTemplate = "requirementtestcaseassignments-{0}.json";

        public ExportRequirementTestCaseAssignmentsProcessor(IProjectExportUtilities<ExportRequirementTestCaseAssignmentsProcessor> exportUtilities) : base(exportUtilities)
        {
        }

        protected override string MigrationStepName => nameof(ExportRequirementTestCaseAssignmentsProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);
            await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.Completing
            });

            // Failures are logged with their details and then rethrown, so the caller sees this
            // export step as failed.
            try
            {
                await ExportRequirementTestCaseAssignmentsInternalAsync(migrationJob, migrationTaskContext);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}",
                    MigrationStepName,
                    ex.GetDetails());
                throw;
            }

            Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
        }

        private async Task ExportRequirementTestCaseAssignmentsInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
        {
            // The scope is disposed when this method returns, so the resolved requirement service
            // is only used inside it.
            using var scope = ServiceScopeFactory.CreateScope();
            var serviceProvider = scope.ServiceProvider;
            var requirementService = serviceProvider.GetRequiredService<IRequirementService>();

            var directoryPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "requirementtestcaseassignments");
            FileSystemHelper.CreateDirectory(directoryPath, true);

            // recordsFetched is both the running export count and the Skip offset of the next
            // page, while batchIndex numbers the output files; both advance only after a page has
            // been written.
            var recordsFetched = 0;
            var batchIndex = 0;
            PagingModel<TestManagement.Abstractions.DTOs.RequirementTestCaseAssignmentDto> requirementTestCaseAssignments;
            do
            {
                // Stable Id ordering keeps Skip/Top pages from overlapping or skipping rows. For
                // example, 250 assignments with a batch size of 100 are read at Skip 0, 100 and
                // 200 and written to files -0, -1 and -2. The loop then stops because
                // recordsFetched reaches 250.
                var requestModel = new RequirementTestCaseAssignmentsRequestModel
                {
                    ProjectId = migrationJob.ProjectId,
                    OrderBy = "Id ASC",
                    Skip = recordsFetched,
                    Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize,
                };

                // Cleared so the loop condition cannot read the previous page's result if this
                // iteration's fetch never assigns a new one.
                requirementTestCaseAssignments = null;
                // The fetch and the file write are retried together when the exception counts as
                // retryable. Because the counters move only at the very end, a retry re-reads the
                // same page and FileMode.Create overwrites the same file.
                await Retry.IfThrowsAsync(async () =>
                {
                    requirementTestCaseAssignments = await requirementService.GetAllRequirementTestCaseAssignmentsAsync(requestModel);
                    if (requirementTestCaseAssignments?.Items?.Any() == true)
                    {
                        var path = Path.Combine(directoryPath, string.Format(CultureInfo.InvariantCulture, FileNameTemplate, batchIndex));
                        using var stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
                        using var writer = new StreamWriter(stream);

                        // Converts the service's assignment DTOs into the migration package's own
                        // assignment DTO type before serialization.
                        var requirementTestCaseAssignmentDtos = Mapper.Map<IEnumerable<RequirementTestCaseAssignmentDto>>(requirementTestCaseAssignments.Items);
                        var requirementTestCaseAssignmentsDto = new RequirementTestCaseAssignmentsDto { RequirementTestCaseAssignments = requirementTestCaseAssignmentDtos };

                        await writer.WriteAsync(SerializeObject(requirementTestCaseAssignmentsDto, context.Manifest.SchemaVersion));
                        await writer.FlushAsync();

                        recordsFetched += requirementTestCaseAssignments.Items.Count();
                        batchIndex++;
                    }
                }, Logger, ex => ex.IsAnyRetryableException());

            } while (requirementTestCaseAssignments?.TotalItems > recordsFetched);

            // Added with += so any count already held in the manifest is kept.
            context.Manifest.ObjectCountDetails.RequirementTestCaseAssignments += recordsFetched;

            Logger.LogInformation("No. of RequirementTestCaseAssignments exported: {RequirementTestCaseAssignmentCount} for Export Job: {ExportJob}",
                recordsFetched,
                migrationJob.ToString());
        }
    }
}
