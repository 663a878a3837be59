/*
 * Imports attachments from a migration package into a project. Process marks the job as importing,
 * lists the JSON files under "objects/attachments" and hands them to ImportAttachmentsAsync, which
 * opens a step log per file, reads that file's AttachmentsDto and closes the log as succeeded or
 * failed. Each attachment allowed by ShouldCreateEntityAsync goes to
 * ValidateAndCreateAttachmentAsync. That method maps the old owner id to a new one, checks the
 * size, copies the binary into memory and calls the attachment service. Once the new id is looked
 * up, an object migration log is written in a finally block, so per-attachment skips and errors
 * are recorded without stopping the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using System;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportAttachmentProcessor : ImportObjectProcessorBase<ImportAttachmentProcessor>, IProjectMigrationProcessor<ImportAttachmentProcessor>
{
    /// <summary>
    /// Read once at construction; UploadSizeLimit is in megabytes, since
    /// ValidateAndCreateAttachmentAsync multiplies it by 1048576 before comparing with the byte
    /// size.
    /// </summary>
    private readonly StorageConfiguration _storageConfiguration;
    /// <summary>
    /// Supplies allowed file types only for TaskCapture attachments; all other sources pass null to
    /// the attachment service.
    /// </summary>
    private readonly TaskCaptureConfiguration _taskCaptureConfiguration;

    public ImportAttachmentProcessor(IProjectImportUtilities<ImportAttachmentProcessor> importUtilities, IOptions<StorageConfiguration> storageConfiguration, IOptions<TaskCaptureConfiguration> taskCaptureConfiguration) : base(importUtilities)
    {
        _storageConfiguration = storageConfiguration.Value;
        _taskCaptureConfiguration = taskCaptureConfiguration.Value;
    }

    protected override string _migrationStepName => nameof(ImportAttachmentProcessor);

    /// <summary>
    /// The job status is set before files are listed, so it changes even when the package has no
    /// attachments. A null or empty list returns early without the finished log line, and any
    /// exception is logged and rethrown to the caller.
    /// </summary>
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ImportingTestingProject
        });

        try
        {
            var attachmentJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/attachments");

            // The "is not true" pattern treats a null result and an empty result the same way.
            if (attachmentJsonFiles?.Any() is not true)
            {
                _logger.LogInformation("No attachment json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
                return;
            }

            await ImportAttachmentsAsync(
                migrationJob,
                attachmentJsonFiles,
                migrationTaskContext);
        }
        catch (Exception ex)
        {
            _logger.LogError("Error in {MigrationStepName}: {ErrorDetails}", _migrationStepName, ex.GetDetails());
            throw;
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    /// <summary>
    /// Files are handled one at a time in order. An exception on a file marks its step log Failed
    /// with a count of 0 and is rethrown, so no later file is processed.
    /// </summary>
    private async Task ImportAttachmentsAsync(
        ProjectMigrationJobDto migrationJob,
        IEnumerable<ProjectMigrationAttachmentDto> attachmentJsonFiles,
        ProjectMigrationBackgroundTaskContext context)
    {
        foreach (var attachment in attachmentJsonFiles)
        {
            try
            {
                // ShouldExecuteStepAsync is keyed by entity type, folder and file name; when it
                // returns false the file is only logged and no step log is created.
                var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.Attachment, attachment.Folder, attachment.FileName);
                if (shouldExecuteStep)
                {
                    // The step log is opened before the objects are read, so a failure while
                    // reading or importing has a log for the catch below to mark Failed.
                    await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.Attachment, attachment.Folder, attachment.FileName);

                    var attachments = await GetObjectsAsync<AttachmentsDto>(attachment, context);
                    await ImportAttachmentsInternalAsync(migrationJob, attachments);
                    // The count is every attachment in the file, including those skipped inside
                    // ValidateAndCreateAttachmentAsync; a null DTO or list gives 0.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, attachments?.Attachments?.Count() ?? 0);
                    _logger.LogInformation(
                        "Updated Migration Step log attachments for file '{FileName}', size: {FileSize} bytes. Status: {Status}.",
                        attachment.FileName,
                        attachment.FileSize,
                        MigrationStatus.Succeeded);
                }
                else
                {
                    _logger.LogInformation(
                        "Skipped processing attachments from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.",
                        attachment.FileName,
                        attachment.Folder,
                        attachment.FileSize);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Error in processing AttachmentJson file: {FileName}, Error: {ExceptionDetails}", attachment.FileName, ex.GetDetails());
                await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
                throw;
            }
        }
    }

    /// <summary>
    /// One DI scope and one IAttachmentService serve every attachment in the file and are disposed
    /// when the method returns. A null DTO or list yields no iterations.
    /// </summary>
    private async Task ImportAttachmentsInternalAsync(ProjectMigrationJobDto migrationJob, AttachmentsDto attachments)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var attachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();

        foreach (var attachment in attachments?.Attachments ?? Enumerable.Empty<AttachmentDto>())
        {
            // Keyed on the old ObjectId and the file name; rejected attachments are only logged
            // and get no object migration log.
            var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.Attachment, attachment.ObjectId, attachment.FileName);

            if (shouldCreate)
            {
                await ValidateAndCreateAttachmentAsync(migrationJob, attachment, attachmentService);
            }
            else
            {
                _logger.LogInformation(
                    "{EntityType} was skipped: {AttachmentJson}",
                    MigrationEntityType.Attachment.ToString(),
                    attachment.ToString());
            }
        }
    }

    /// <summary>
    /// Builds a CreateAttachment command with AutoMapper, sets the import fields and the content
    /// stream, and returns the id of the created attachment. The extension comes from the mapped
    /// FileName: "report.pdf" gives ".pdf", and a name without a dot gives an empty string.
    /// </summary>
    private async Task<Guid> CreateAttachmentAsync(ProjectMigrationJobDto migrationJob, AttachmentDto attachment, IAttachmentService attachmentService, Stream stream)
    {
        string[] allowedFileTypes = null;

        var command = _mapper.Map<CreateAttachment>(attachment);
        command.CreatedFromProjectImport = true;
        command.UserId = migrationJob.CreatedBy;
        command.Stream = stream;
        // A fresh correlation id is generated for each attachment.
        command.CorrelationId = Guid.NewGuid();

        if (command.AttachmentSource == AttachmentSource.TaskCapture)
        {
            allowedFileTypes = _taskCaptureConfiguration.AllowedUploadFileTypes;
            command.Mode = "create";
        }

        command.FileExtension = Path.GetExtension(command.FileName);

        var attachmentCreated = await attachmentService.HandleStreamAsync(command, allowedFileTypes, migrationJob.ProjectId);

        return attachmentCreated.Id;
    }

    /// <summary>
    /// Looks up the binary under "attachments/{ObjectId}" using the old ObjectId, because the
    /// caller runs this before replacing it. The first match is copied into a MemoryStream and
    /// rewound to 0. Returns null when nothing matches or the download gives no stream; the
    /// returned stream belongs to the caller.
    /// </summary>
    private async Task<Stream> GetAttachmentStreamAsync(AttachmentDto attachmentDto, ProjectMigrationJobDto migrationJob)
    {
        Stream stream = null;
        var request = new ProjectMigrationAttachmentRequestModel
        {
            Folder = $"attachments/{attachmentDto.ObjectId}",
            FileName = attachmentDto.FileName,
            MigrationJobId = migrationJob.Id,
            Types = new List<MigrationAttachmentType> { MigrationAttachmentType.File }
        };

        var attachment = await _projectMigrationAttachmentService.GetProjectMigrationAttachmentsAsync(request);

        if (attachment?.Any() is true)
        {
            // Retry.IfThrowsAsync reruns the whole download and copy. Each attempt makes a new
            // MemoryStream, so a partial copy from a failed attempt is replaced.
            await Retry.IfThrowsAsync(async () =>
            {
                var streamDto = await _projectMigrationAttachmentService.GetDownloadStreamForIdAsync(attachment.First().Id);

                if (streamDto?.Stream is not null)
                {
                    stream = new MemoryStream();

                    using (streamDto.Stream)
                    {
                        await streamDto.Stream.CopyToAsync(stream);
                        // Rewinding lets the attachment service read the content from the start
                        // instead of from the end of the copy.
                        stream.Position = 0;
                    }
                }
            }, _logger);
        }

        return stream;
    }

    /// <summary>
    /// Sets the outcome for one attachment to Skipped or Succeeded. Any exception inside the try is
    /// caught and recorded as Skipped, so one bad attachment does not stop the file. The finally
    /// block writes the object migration log whatever the try did.
    /// </summary>
    private async Task ValidateAndCreateAttachmentAsync(
        ProjectMigrationJobDto migrationJob,
        AttachmentDto attachment,
        IAttachmentService attachmentService)
    {
        var oldObjectIdentifier = attachment.ObjectId;
        var status = MigrationStatus.Pending;
        // Resolves the new owner id from the old ObjectId and the entity type derived from
        // ObjectType. This call is outside the try, so an exception here writes no log and reaches
        // ImportAttachmentsAsync.
        var newObjectIdentifier = await GetNewObjectIdAsync(migrationJob, attachment.ObjectId, GetEntityType(attachment.ObjectType));
        var details = string.Empty;
        var attachmentJson = attachment.ToString();
        var shouldSkip = false;
        var errors = new List<string>();

        try
        {
            // Example: with a limit of 10 MB, 10485760 bytes passes and 10485761 bytes is skipped.
            if (attachment.FileSize > _storageConfiguration.UploadSizeLimit * 1048576)
            {
                shouldSkip = true;
                status = MigrationStatus.Skipped;
                errors.Add($"Size of {attachment.FileName} exceeds the maximum allowed limit of {_storageConfiguration.UploadSizeLimit} MB.");
            }

            // Both checks run, so details can list both the size error and the missing-owner error
            // together.
            if (string.IsNullOrWhiteSpace(newObjectIdentifier))
            {
                shouldSkip = true;
                status = MigrationStatus.Skipped;
                errors.Add($"Object ({attachment.ObjectType.ToString()}) with Id: {oldObjectIdentifier} was not found.");
            }

            if (!shouldSkip && !newObjectIdentifier.IsNullOrWhiteSpace())
            {
                var attachmentStream = await GetAttachmentStreamAsync(attachment, migrationJob);

                if (attachmentStream is null)
                {
                    status = MigrationStatus.Skipped;
                    errors.Add($"Could not find attachment in the project package for ObjectId {attachment.ObjectType.ToString()}: {oldObjectIdentifier}.");
                }
                else
                {
                    // ObjectId is overwritten on the DTO before mapping, so the new attachment
                    // links to the new object; oldObjectIdentifier and attachmentJson keep the
                    // original values captured above.
                    attachment.ObjectId = newObjectIdentifier;
                    await CreateAttachmentAsync(migrationJob, attachment, attachmentService, attachmentStream);
                    status = MigrationStatus.Succeeded;
                }
            }

            // Errors are joined one per line; on success the list is empty and details stays
            // empty.
            details = string.Join(Environment.NewLine, errors);
        }
        catch (Exception ex)
        {
            status = MigrationStatus.Skipped;
            details = ex.GetDetails(5000);
            _logger.LogError(
                    "Error in importing {EntityType}: {AttachmentJson}. {ExceptionDetails}",
                    MigrationEntityType.Attachment.ToString(),
                    attachmentJson,
                    details);
        }
        finally
        {
            var createObjectMigrationLog = new CreateObjectMigrationLog
            {
                EntityType = MigrationEntityType.Attachment,
                NewObjectIdentifier = newObjectIdentifier,
                OldObjectIdentifier = oldObjectIdentifier,
                ProjectId = migrationJob.ProjectId,
                ProjectMigrationJobId = migrationJob.Id,
                Status = status,
                ObjectJson = attachmentJson,
                Details = details,
                EntityName = attachment.FileName
            };

            await CreateObjectMigrationLogAsync(createObjectMigrationLog);

            _logger.LogInformation(
                    "{EntityType} was {Status}: OldObjectIdentifier: {OldObjectIdentifier}, NewObjectIdentifier: {NewObjectIdentifier}, ObjectLabelJson: {ObjectLabelJson}",
                    MigrationEntityType.Attachment.ToString(),
                    status.ToString(),
                    oldObjectIdentifier,
                    newObjectIdentifier,
                    attachmentJson);
        }
    }
}
