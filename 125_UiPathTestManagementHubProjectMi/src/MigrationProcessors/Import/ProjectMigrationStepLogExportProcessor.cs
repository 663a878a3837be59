/*
 * Exports a migration job's step logs as a CSV file, zips it, attaches the zip to the project and
 * stores the attachment id on the task context. Process builds every path up front. A fresh
 * GUID-named subdirectory of the job temp directory holds the CSV, while the zip is placed beside
 * that subdirectory so it is not packed into itself. LogsToCsvFile pages through the logs,
 * CreateZip archives the subdirectory, and CleanTempData deletes the zip, the CSV and the
 * subdirectory once the attachment has been added.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    public class ProjectMigrationStepLogExportProcessor : ImportProcessorBase<ProjectMigrationStepLogExportProcessor>, IProjectMigrationProcessor<ProjectMigrationStepLogExportProcessor>
    {
        /// <summary>
        /// One timestamp, taken at construction, is shared by the CSV and zip names so both carry
        /// the same suffix.
        /// </summary>
        private readonly string _fileNameSuffix;
        /// <summary>
        /// These path fields are assigned in Process and read by the private helpers, so the
        /// helpers only work after Process has set them.
        /// </summary>
        private string _stepLogDirectory = string.Empty;
        private string _logFilePath = string.Empty;
        private string _zipFilePath = string.Empty;

        public ProjectMigrationStepLogExportProcessor(IProjectImportUtilities<ProjectMigrationStepLogExportProcessor> importUtilities) : base(importUtilities)
        {
            _fileNameSuffix = DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_ffff", CultureInfo.InvariantCulture);
        }

        protected override string _migrationStepName => nameof(ProjectMigrationStepLogExportProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
            await _projectMigrationJobService.UpdateJobAsync(new() { Id = migrationJob.Id });
            _stepLogDirectory = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, Guid.NewGuid().ToString());
            _logFilePath = Path.Combine(_stepLogDirectory, $"Migration_step_logs_{_fileNameSuffix}.csv");
            _zipFilePath = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, $"Migration_step_logs_{_fileNameSuffix}.zip");
            FileSystemHelper.CreateDirectory(_stepLogDirectory, true);
            try
            {
                await LogsToCsvFile(migrationJob);
                var zipFileName = CreateZip();
                // The attachment id is stored on the shared task context so that other steps
                // holding the same context can read it.
                migrationTaskContext.StepMigrationLogAttachmentId = await AddProjectAttachmentAsync(migrationJob, zipFileName);
                CleanTempData();
            }
            catch (Exception e)
            {
                _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
                throw;
            }

            _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
        }

        /// <summary>
        /// Reads logs in pages of 1000, ordered by creation time ascending, with the running count
        /// used as Skip. The second ToCsvString argument is true only for the first non-empty page.
        /// With a Paging.Total of 2500, the loop reads 1000, 1000 and 500 rows and stops once
        /// totalRead reaches 2500.
        /// </summary>
        private async Task LogsToCsvFile(ProjectMigrationJobDto migrationJob)
        {
            var totalRead = 0;

            // The using declarations dispose the writer and the stream when the method returns,
            // which flushes buffered text before CreateZip reads the directory.
            using var logActivities = new FileStream(_logFilePath, FileMode.Create, FileAccess.ReadWrite);
            using var logActivitiesStreamWriter = new StreamWriter(logActivities);
            while (true)
            {
                var request = new ProjectMigrationStepLogRequestModel
                {
                    ProjectMigrationJobId = migrationJob.Id,
                    ProjectId = migrationJob.ProjectId,
                    OrderBy = $"{nameof(ProjectMigrationStepLogDto.Created)} ASC",
                    Skip = totalRead,
                    Top = 1000
                };
                var migrationLogsResponse = await _projectMigrationStepLogService.GetAsync(request);
                if (migrationLogsResponse?.Data?.Any() == true)
                {
                    var fileContent = migrationLogsResponse.Data.ToCsvString(null, totalRead == 0);
                    totalRead += migrationLogsResponse.Data.Count;
                    await logActivitiesStreamWriter.WriteAsync(fileContent);
                }

                // The loop stops once every row the server reports has been read; a Total of 0
                // ends it after the first request.
                if (migrationLogsResponse.Paging.Total <= totalRead)
                {
                    break;
                }
            }
        }

        private string CreateZip() => FileSystemHelper.CreateZip(_stepLogDirectory, _zipFilePath);

        /// <summary>
        /// Cleanup errors are logged but not rethrown, so a failed delete does not fail the step
        /// after the attachment has already been added.
        /// </summary>
        private void CleanTempData()
        {
            try
            {
                FileSystemHelper.DeleteFile(_zipFilePath);

                FileSystemHelper.DeleteFile(_logFilePath);

                FileSystemHelper.DeleteDirectory(_stepLogDirectory);
            }
            catch (Exception e)
            {
                _logger.LogError("Error in '{MethodName}()' in {MigrationStepName}. {ExceptionDetails}.",
                    nameof(CleanTempData), _migrationStepName, e.GetDetails());
            }
        }
    }
}
