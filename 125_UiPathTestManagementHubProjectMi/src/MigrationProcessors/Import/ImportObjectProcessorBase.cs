using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

/// <summary>
/// Base of the steps that import one kind of object from the package's object files: it lists the
/// files of a folder, reads one file, decides whether an object still needs creating on a retry
/// and records each object's migration log.
/// </summary>
public abstract class ImportObjectProcessorBase<TProcessor> : ImportProcessorBase<TProcessor>
{
    protected ImportObjectProcessorBase(IProjectImportUtilities<TProcessor> projectImportUtilities)
        : base(projectImportUtilities)
    {
    }

    /// <summary>
    /// The object files that the package step stored for this job under the folder, such as
    /// "objects/testcases", in file name order.
    /// </summary>
    protected async Task<IEnumerable<ProjectMigrationAttachmentDto>> GetAllObjectsAsync(ProjectMigrationJobDto migrationJob, string folder)
    {
        var request = new ProjectMigrationAttachmentRequestModel
        {
            MigrationJobId = migrationJob.Id,
            Folder = folder,
            Types = new List<MigrationAttachmentType> { MigrationAttachmentType.ObjectJson }
        };
        IEnumerable<ProjectMigrationAttachmentDto>? attachments = null;
        await Retry.IfThrowsAsync(async () =>
        {
            attachments = await _projectMigrationAttachmentService.GetProjectMigrationAttachmentsAsync(request);
        }, _logger);
        return attachments?.OrderBy(a => a.FileName, StringComparer.Ordinal).ToList() ?? new List<ProjectMigrationAttachmentDto>();
    }

    /// <summary>
    /// Reads one object file and deserializes its content.
    /// </summary>
    protected async Task<T?> GetObjectsAsync<T>(ProjectMigrationAttachmentDto attachment, ProjectMigrationBackgroundTaskContext context)
    {
        string json = string.Empty;
        await Retry.IfThrowsAsync(async () =>
        {
            var download = await _projectMigrationAttachmentService.GetDownloadStreamForIdAsync(attachment.Id);
            using var reader = new StreamReader(download.Stream);
            json = await reader.ReadToEndAsync();
        }, _logger);
        return JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>
    /// On the first attempt every object is created; on a retry an object is created again only
    /// when no log of it reached Completed in this job.
    /// </summary>
    protected async Task<bool> ShouldCreateEntityAsync(ProjectMigrationJobDto migrationJob, MigrationEntityType entityType, string oldObjectIdentifier, string entityName)
    {
        if (migrationJob.RetryCount == 0)
            return true;

        var request = new ObjectMigrationLogRequestModel
        {
            EntityType = entityType,
            Status = MigrationStatus.Completed,
            ProjectId = migrationJob.ProjectId,
            ProjectMigrationJobId = migrationJob.Id,
            OldObjectIdentifier = oldObjectIdentifier,
            OrderBy = string.Empty,
            Top = 1,
            Skip = 0
        };
        var exists = false;
        await Retry.IfThrowsAsync(async () =>
        {
            var logs = await _objectMigrationLogService.GetAsync(request);
            exists = logs?.Data?.Any() ?? false;
        }, _logger);
        if (exists)
            _logger.LogInformation("{EntityType} {EntityName} ({OldObjectIdentifier}) was already imported.", entityType, entityName, oldObjectIdentifier);
        return !exists;
    }

    /// <summary>
    /// Records the object's log and caches its new id under the old one, so later steps can find it.
    /// </summary>
    protected async Task CreateObjectMigrationLogAsync(CreateObjectMigrationLog createObjectMigrationLog)
    {
        await Retry.IfThrowsAsync(async () =>
        {
            await _objectMigrationLogService.CreateAsync(createObjectMigrationLog);
        }, _logger);
    }

    /// <summary>
    /// An assignment has no id of its own: it is known by the ids of its two ends.
    /// </summary>
    protected static string GetObjectIdString(string firstId, string secondId) => $"{firstId}_{secondId}";

    protected static string GetObjectIdString(RequirementTestCaseAssignmentDto assignment) =>
        GetObjectIdString(assignment.RequirementId, assignment.TestCaseId);

    protected static string GetObjectIdString(TestSetTestCaseAssignmentDto assignment) =>
        GetObjectIdString(assignment.TestSetId ?? string.Empty, assignment.TestCaseId ?? string.Empty);
}
