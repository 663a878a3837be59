using System.IO.Compression;
using Microsoft.Extensions.Logging;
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

/// <summary>
/// First import step: downloads the uploaded package of the job to the job's temp folder, unpacks
/// it, and stores each file of the package as a file of the job under its folder ("objects/testcases",
/// "attachments/&lt;objectId&gt;", ...), where the later steps read them.
/// </summary>
public class ImportPackageProcessor : ImportProcessorBase<ImportPackageProcessor>, IProjectMigrationProcessor<ImportPackageProcessor>
{
    private const string ManifestFileName = "manifest.json";

    public ImportPackageProcessor(IProjectImportUtilities<ImportPackageProcessor> projectImportUtilities) : base(projectImportUtilities)
    {
    }

    protected override string _migrationStepName => nameof(ImportPackageProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        if (!await ShouldExecuteStepAsync(migrationJob))
        {
            _logger.LogInformation("{MigrationStepName} skipped: the package was already unpacked.", _migrationStepName);
            return;
        }

        await CreateMigrationStepLogAsync(migrationJob);
        try
        {
            var packages = await _projectMigrationAttachmentService.GetProjectMigrationAttachmentsAsync(new ProjectMigrationAttachmentRequestModel
            {
                MigrationJobId = migrationJob.Id,
                Types = new List<MigrationAttachmentType> { MigrationAttachmentType.ExportPackage }
            });
            var package = packages?.LastOrDefault() ?? throw new InvalidOperationException($"The import job {migrationJob.Id} has no uploaded package.");

            await DownloadPackageAsync(package, migrationTaskContext.PackageFileFullName);
            var packageDirectory = Path.Combine(migrationTaskContext.MigrationJobTempDirectory, "package");
            FileSystemHelper.CreateDirectory(packageDirectory, isOverwritten: true);
            ZipFile.ExtractToDirectory(migrationTaskContext.PackageFileFullName, packageDirectory);

            var fileCount = 0;
            foreach (var file in Directory.EnumerateFiles(packageDirectory, "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal))
            {
                await AddPackageFileAsync(migrationJob, packageDirectory, file);
                fileCount++;
            }

            await UpdateMigrationStepLogAsync(MigrationStatus.Completed, fileCount);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
            await UpdateMigrationStepLogAsync(MigrationStatus.Failed);
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task DownloadPackageAsync(ProjectMigrationAttachmentDto package, string packageFileFullName)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            var download = await _projectMigrationAttachmentService.GetDownloadStreamForIdAsync(package.Id);
            await using (download.Stream)
            await using (var file = new FileStream(packageFileFullName, FileMode.Create, FileAccess.Write))
            {
                await download.Stream.CopyToAsync(file);
            }
        }, _logger);
    }

    private async Task AddPackageFileAsync(ProjectMigrationJobDto migrationJob, string packageDirectory, string file)
    {
        var folder = (Path.GetDirectoryName(Path.GetRelativePath(packageDirectory, file)) ?? string.Empty).Replace('\\', '/');
        var fileName = Path.GetFileName(file);
        var type = folder.StartsWith("objects", StringComparison.OrdinalIgnoreCase) ? MigrationAttachmentType.ObjectJson
            : folder.StartsWith("attachments", StringComparison.OrdinalIgnoreCase) ? MigrationAttachmentType.ObjectAttachment
            : string.Equals(fileName, ManifestFileName, StringComparison.OrdinalIgnoreCase) ? MigrationAttachmentType.ManifestJson
            : MigrationAttachmentType.Json;

        await Retry.IfThrowsAsync(async () =>
        {
            await using var stream = new FileStream(file, FileMode.Open, FileAccess.Read);
            await _projectMigrationAttachmentService.AddAsync(new CreateProjectMigrationAttachment
            {
                Stream = stream,
                FileName = fileName,
                FileSize = stream.Length,
                Folder = folder,
                UserId = migrationJob.CreatedBy,
                ProjectMigrationJobId = migrationJob.Id,
                ProjectId = migrationJob.ProjectId,
                Type = type
            });
        }, _logger);
    }
}
