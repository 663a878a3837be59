/*
 * Exports every object migration log row of the job to a CSV file, zips it and attaches the zip to
 * the project, storing the attachment id on the task context. Process builds the paths under the
 * job's temp directory. LogsToCsvFile then pages through the log service, CreateZip packs the
 * directory, and CleanTempData removes the files. The path fields are set only in Process, so the
 * other methods rely on it running first.
 */
using Microsoft.Extensions.Logging;
using System.Globalization;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ObjectMigrationLogExportProcessor : ImportProcessorBase<ObjectMigrationLogExportProcessor>, IProjectMigrationProcessor<ObjectMigrationLogExportProcessor>
{
    /// <summary>
    /// Built once in the constructor, so the CSV and zip names share the same
    /// year_month_day_hour_minute_second_fraction stamp.
    /// </summary>
    private readonly string _fileNameSuffix;
    private string _objectMigrationLogDirectory = string.Empty;
    private string _logFilePath = string.Empty;
    private string _zipFilePath = string.Empty;

    public ObjectMigrationLogExportProcessor(IProjectImportUtilities<ObjectMigrationLogExportProcessor> importUtilities) : base(importUtilities)
    {
        _fileNameSuffix = DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss_ffff", CultureInfo.InvariantCulture);
    }

    protected override string _migrationStepName => nameof(ObjectMigrationLogExportProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation($"{{MigrationStepName}} started.", _migrationStepName);
        // This code is done to ensure that data gets updated in db after each processor is finished.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id
        });

        // A new Guid subdirectory holds only the CSV, so the zip contains nothing else.
        _objectMigrationLogDirectory = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, Guid.NewGuid().ToString());
        _logFilePath = Path.Combine(_objectMigrationLogDirectory, $"Object_migration_logs_{_fileNameSuffix}.csv");
        // The zip sits one level above the directory it packs, so it is not zipped into itself.
        _zipFilePath = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, $"Object_migration_logs_{_fileNameSuffix}.zip");

        FileSystemHelper.CreateDirectory(_objectMigrationLogDirectory, true);

        try
        {
            await LogsToCsvFile(migrationJob);

            var zipFileName = CreateZip();

            // The new attachment id is stored on the context for later processors to read.
            migrationTaskContext.ObjectMigrationLogAttachmentId = await AddProjectAttachmentAsync(migrationJob, zipFileName);

            // Cleanup runs only on success; after an exception the temp files are left in place.
            CleanTempData();
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
            throw;
        }

        _logger.LogInformation($"{{MigrationStepName}} finished.", _migrationStepName);
    }

    /// <summary>
    /// Exceptions here are logged and swallowed, so a cleanup problem never fails the job after the
    /// upload.
    /// </summary>
    private void CleanTempData()
    {
        // This code is done to ignore and log any exceptions. If something crashes we don't want to fail migration job at this point
        try
        {
            FileSystemHelper.DeleteFile(_zipFilePath);
            FileSystemHelper.DeleteFile(_logFilePath);
            FileSystemHelper.DeleteDirectory(_objectMigrationLogDirectory);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in '{MethodName}()' in {MigrationStepName}. {ExceptionDetails}.", nameof(CleanTempData), _migrationStepName, ex.GetDetails());
        }
    }

    private async Task LogsToCsvFile(ProjectMigrationJobDto migrationJob)
    {
        // Row offset into the log; it also decides whether the CSV header is written.
        var skip = 0;

        // FileMode.Create truncates any existing file at this path.
        await using var fileStream = new FileStream(_logFilePath, FileMode.Create, FileAccess.ReadWrite);

        // Declared after the stream, so the writer is disposed and flushed first.
        await using var writer = new StreamWriter(fileStream);

        while (true)
        {
            var getMigrationLogRequest = new ObjectMigrationLogRequestModel
            {
                ProjectMigrationJobId = migrationJob.Id,
                ProjectId = migrationJob.ProjectId,
                OrderBy = "EntityType ASC, Created ASC",
                Skip = skip,
                Top = 1000
            };

            var data = await _objectMigrationLogService.GetAsync(getMigrationLogRequest);

            // A null result or an empty page ends the export.
            if (!(data?.Data?.Any() ?? false))
            {
                break;
            }

            // The header is written only for the first page, so the rows from all pages form one
            // table.
            var csvString = data.Data!.ToCsvString(addHeader: skip == 0);

            // The offset advances by the rows actually returned; for a total of 2500 the pages
            // hold 1000, 1000 and 500, and the loop stops once skip reaches 2500.
            skip += data.Data.Count;

            await writer.WriteAsync(csvString);

            // Stopping on the reported total avoids one extra empty request.
            if (data.Paging.Total <= skip)
            {
                break;
            }
        }
    }

    private string CreateZip()
    {
        // Returns the zip name that Process passes to AddProjectAttachmentAsync.
        return FileSystemHelper.CreateZip(_objectMigrationLogDirectory, _zipFilePath);
    }
}
