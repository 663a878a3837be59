/*
 * Exports a project's active attachments as one step of a migration job. It first sets the job
 * status. Then, for each object type the export options select (test cases, test sets,
 * requirements), it pages through that type's attachments, downloads each file into a folder named
 * after its object id, and writes each page's metadata as a JSON batch file. Attachments that have
 * an expiration info record or are larger than the configured upload size limit are skipped, and
 * downloads that fail are logged and left out. The three types run one after another and share the
 * expiry set and the duplicate-name map, and their summed count is added to the manifest.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.RequestModels;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using TmAttachmentDto = UiPath.TestManagementHub.Attachment.Abstractions.DTOs.AttachmentDto;
using PmAttachmentDto = UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.AttachmentDto;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportAttachmentsProcessor : ExportProcessorBase<ExportAttachmentsProcessor>,
                                          IProjectMigrationProcessor<ExportAttachmentsProcessor>
{
    /// <summary>
    /// Filled with the lower-cased object type name and a per-type batch number that starts at 1,
    /// e.g. "attachments-testcases-1.json".
    /// </summary>
    private const string FileNameTemplate = "attachments-{0}-{1}.json";

    private readonly StorageConfiguration _storageConfiguration;
    /// <summary>
    /// Key is "ObjectId_FileName" using the original name; the value is how many repeats of that
    /// name have been seen for that object. It is an instance field, so it lives across all object
    /// types and across calls on this instance.
    /// </summary>
    private readonly Dictionary<String, short> _objectFileNameMap;
    private readonly IAttachmentService _attachmentService;
    /// <summary>
    /// The ids this service returns are collected and excluded from export.
    /// </summary>
    private readonly IAttachmentExpirationInfoService _attachmentExpirationInfoService;

    public ExportAttachmentsProcessor(IProjectExportUtilities<ExportAttachmentsProcessor> exportUtilities,
                                      IOptions<StorageConfiguration> storageConfiguration,
                                      IAttachmentService attachmentService,
                                      IAttachmentExpirationInfoService attachmentExpirationInfoService)
        : base(exportUtilities)
    {
        _storageConfiguration = storageConfiguration.Value;

        _objectFileNameMap = [];
        _attachmentExpirationInfoService = attachmentExpirationInfoService;
        _attachmentService = attachmentService;
    }

    protected override string MigrationStepName => nameof(ExportAttachmentsProcessor);

    /// <summary>
    /// Sets the job status before any work starts. Exceptions are logged with their details and
    /// rethrown, so the caller sees the failure, and the "finished" log only appears on success.
    /// </summary>
    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
        {
            Id = migrationJob.Id,
            Status = MigrationJobStatus.ExportAttachments
        });

        try
        {
            await ExportAttachmentsInternalAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
            throw;
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    /// <summary>
    /// Returns the number of test case attachments exported, or a completed 0 when test cases are
    /// not selected. The test set and requirement methods below follow the same pattern.
    /// </summary>
    private Task<int> ExportTestCaseAttachmentsAsync(
        ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context,
        string attachmentsDirectoryPath,
        string attachmentsJsonPath,
        HashSet<Guid> attachmentsWithExpiry
    )
    {
        if (options.ExportTestCases)
        {
            return ExportAttachmentsInternalAsync(
                ObjectType.TestCases,
                migrationJob, 
                context, 
                attachmentsDirectoryPath, 
                attachmentsJsonPath, 
                attachmentsWithExpiry);
        }
        
        return Task.FromResult(0);
    }

    private Task<int> ExportTestSetAttachmentsAsync(
        ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context,
        string attachmentsDirectoryPath,
        string attachmentsJsonPath,
        HashSet<Guid> attachmentsWithExpiry)
    {
        if (options.ExportTestSets)
        {
            return ExportAttachmentsInternalAsync(
                ObjectType.TestSets,
                migrationJob,
                context,
                attachmentsDirectoryPath,
                attachmentsJsonPath,
                attachmentsWithExpiry);
        }

        return Task.FromResult(0);
    }

    private Task<int> ExportRequirementAttachmentsAsync(
        ProjectExportJobOptionsDto options,
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context,
        string attachmentsDirectoryPath,
        string attachmentsJsonPath,
        HashSet<Guid> attachmentsWithExpiry)
    {
        if (options.ExportRequirements)
        {
            return ExportAttachmentsInternalAsync(
                ObjectType.Requirements,
                migrationJob,
                context,
                attachmentsDirectoryPath,
                attachmentsJsonPath,
                attachmentsWithExpiry);
        }

        return Task.FromResult(0);
    }

    /// <summary>
    /// Downloaded files go under "attachments/&lt;ObjectId&gt;/", and the JSON batches go under
    /// "objects/attachments", both inside the job's temp directory.
    /// </summary>
    private async Task ExportAttachmentsInternalAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext context)
    {
        var options = ProjectMigrationHelper.GetProjectExportJobOptions(migrationJob);
        var attachmentsDirectoryPath = Path.Combine(context.MigrationJobTempDirectory, "attachments");
        var attachmentsJsonPath = Path.Combine(context.MigrationJobTempDirectory, "objects", "attachments");
        
        FileSystemHelper.CreateDirectory(attachmentsDirectoryPath, isOverwritten: true);
        FileSystemHelper.CreateDirectory(attachmentsJsonPath, isOverwritten: true);
        
        var attachmentsWithExpiry = new HashSet<Guid>();

        // A null result is tolerated through the null-conditional call. The set gives
        // constant-time lookups while each page is filtered.
        var expiredAttachments = await _attachmentExpirationInfoService.GetAllAsync();

        expiredAttachments?.ForEach(att => attachmentsWithExpiry.Add(att.AttachmentId));

        // The types are awaited in sequence. They share _objectFileNameMap, a plain Dictionary,
        // and the same output folders.
        var testCaseAttachmentsCount = await ExportTestCaseAttachmentsAsync(
            options, 
            migrationJob,
            context,
            attachmentsDirectoryPath,
            attachmentsJsonPath,
            attachmentsWithExpiry);
        
        var testSetAttachmentsCount = await ExportTestSetAttachmentsAsync(
            options, 
            migrationJob,
            context,
            attachmentsDirectoryPath,
            attachmentsJsonPath,
            attachmentsWithExpiry);
        
        var requirementAttachmentsCount = await ExportRequirementAttachmentsAsync(
            options, 
            migrationJob,
            context,
            attachmentsDirectoryPath,
            attachmentsJsonPath,
            attachmentsWithExpiry);

        var totalCountAttachmentsCount = testCaseAttachmentsCount + testSetAttachmentsCount + requirementAttachmentsCount;

        // Uses += so this step's total is added to whatever count the manifest already holds.
        context.Manifest.ObjectCountDetails.Attachments += totalCountAttachmentsCount;

        Logger.LogInformation("No. of Attachments exported: {AttachmentsCount} for Export Job: {ExportJob}", 
            totalCountAttachmentsCount, 
            migrationJob.ToString());
    }

    private async Task<int> ExportAttachmentsInternalAsync(
        ObjectType objectType,
        ProjectMigrationJobDto migrationJob,
        ProjectMigrationBackgroundTaskContext context,
        string attachmentsDirectoryPath,
        string attachmentsJsonPath,
        HashSet<Guid> attachmentsWithExpiry)
    {
        // Batch file number. It only advances when a file is written, so file numbers stay
        // consecutive even when a page yields nothing exportable.
        var count = 1;
        // Counts every fetched item, including skipped and failed ones, and serves as Skip for the
        // next page, so nothing is fetched twice.
        var recordsProcessed = 0;
        var attachmentsCount = 0;

        PagingModel<TmAttachmentDto> attachments;

        do
        {
            attachments = await GetFilteredAttachmentsAsync(migrationJob, recordsProcessed, objectType);

            // For a null page, the lifted comparison in the loop condition (null > int) is false,
            // so the loop ends.
            if (attachments?.Items?.Any() == true)
            {
                recordsProcessed += attachments.Items.Count();

                var filteredAttachments = attachments.Items
                    .Where(item => !attachmentsWithExpiry.Contains(item.Id))
                    .ToList();

                var migrationAttachments = new List<PmAttachmentDto>();

                // The limit is scaled by 1024*1024 to bytes. The long literal keeps the
                // multiplication from overflowing int. For example, a limit of 10 gives 10,485,760
                // bytes, and a file of exactly that size is kept.
                var filteredExportAttachments = filteredAttachments.Where(attachment => 
                    attachment.FileSize <= _storageConfiguration.UploadSizeLimit * 1048576L);

                foreach (var tmAttachment in filteredExportAttachments)
                {
                    var pmAttachment = await ExportAttachmentAsync(tmAttachment, attachmentsDirectoryPath);

                    // Null means there was no download stream or the download failed. Such
                    // attachments are neither listed in JSON nor counted.
                    if (pmAttachment is not null)
                    {
                        migrationAttachments.Add(pmAttachment);
                        attachmentsCount += 1;
                    }
                }

                // Pages that produce no exported attachment write no file and consume no batch
                // number.
                if (migrationAttachments.Count > 0)
                {
                    var filePath = Path.Combine(attachmentsJsonPath,
                        string.Format(CultureInfo.InvariantCulture, FileNameTemplate, objectType.ToString().ToLower(), count++));

                    // FileMode.Create replaces a file left with the same name.
                    using var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
                    using var writer = new StreamWriter(fileStream);

                    var attachmentsDTO = new AttachmentsDto { Attachments = migrationAttachments };

                    // Serialized with the manifest's schema version, so the batch matches the
                    // format the manifest declares.
                    await writer.WriteAsync(SerializeObject(attachmentsDTO, context.Manifest.SchemaVersion));
                }
            }
        } while (attachments?.TotalItems > recordsProcessed);

        return attachmentsCount;
    }

    private async Task<PagingModel<TmAttachmentDto>> GetFilteredAttachmentsAsync(
        ProjectMigrationJobDto migrationJob,
        int recordsFetched,
        ObjectType? objectType)
    {
        // Ordering by Id gives a stable sequence for Skip/Top paging. Only active attachments of
        // the project and object type are requested.
        var requestModel = new AttachmentsRequestModel
        {
            ProjectId = migrationJob.ProjectId,
            OrderBy = $"{nameof(TmAttachmentDto.Id)} ASC",
            Skip = recordsFetched,
            IsActive = true,
            Top = ProjectMigrationConfiguration.ProjectExportOutputBatchSize,
            ObjectType = objectType
        };

        PagingModel<TmAttachmentDto> attachments = null;

        // Retries only exceptions that IsAnyRetryableException accepts. Other exceptions propagate
        // up to Process.
        await Retry.IfThrowsAsync(
            async() => attachments = await _attachmentService.GetFilteredAsync(requestModel),
            Logger,
            ex => ex.IsAnyRetryableException());

        return attachments;
    }

    /// <summary>
    /// Downloads one attachment and maps it to the migration DTO. Any exception that escapes the
    /// retry is logged and swallowed, and null is returned, so one bad attachment does not stop the
    /// export.
    /// </summary>
    private async Task<PmAttachmentDto> ExportAttachmentAsync(TmAttachmentDto tmAttachment, string attachmentsDirectoryPath)
    {
        PmAttachmentDto pmAttachment = null;

        try
        {
            await Retry.IfThrowsAsync(async () =>
            {
                var attDownloadDto = await _attachmentService.GetDownloadStreamForIdAsync(tmAttachment.Id);

                if (attDownloadDto is not null)
                {
                    // The possibly renamed name is written back onto the DTO before mapping, so
                    // the exported metadata points at the file actually on disk.
                    tmAttachment.FileName = GetFileName(tmAttachment);

                    var objectDirectoryPath = Path.Combine(attachmentsDirectoryPath, tmAttachment.ObjectId.ToString());
                    var downloadPath = Path.Combine(objectDirectoryPath, tmAttachment.FileName);

                    // Not overwritten, because several attachments of the same object share this
                    // folder.
                    FileSystemHelper.CreateDirectory(objectDirectoryPath, isOverwritten: false);

                    await using (var fs = File.Create(downloadPath))
                    {
                        // The source stream is disposed once its content has been copied into the
                        // file.
                        await attDownloadDto.Stream.CopyToAsync(fs);
                        await attDownloadDto.Stream.DisposeAsync();
                    }

                    // Mapping happens only after the file is written. If no download stream was
                    // returned, pmAttachment stays null.
                    pmAttachment = Mapper.Map<PmAttachmentDto>(tmAttachment);
                }
            }, Logger);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in exporting attachment- FileName: {FileName}, FileSize: {FileSize}, AttachmentId: {AttachmentId}, ObjectId: {ObjectId}, ObjectType: {ObjectType}, Source: {Source}, StorageClientProviderType: {StorageClientProviderType}. Error: {Error}",
                tmAttachment.FileName,
                tmAttachment.FileSize,
                tmAttachment.Id,
                tmAttachment.ObjectId.ToString(),
                tmAttachment.ObjectType.ToString(),
                tmAttachment.Source.ToString(),
                tmAttachment.StorageClientProviderType.ToString(),
                ex.GetDetails());
        }

        return pmAttachment;
    }

    /// <summary>
    /// The first occurrence of a name for an object keeps it unchanged and records 0. Later
    /// occurrences increment the counter and insert "_N" before the extension. For example, three
    /// "report.pdf" files on one object become "report.pdf", "report_1.pdf" and "report_2.pdf".
    /// </summary>
    private string GetFileName(TmAttachmentDto tmAttachment)
    {
        var fileName = tmAttachment.FileName;
        var fileKey = $"{tmAttachment.ObjectId}_{fileName}";
        var extention = tmAttachment.FileExtension;

        if (_objectFileNameMap.ContainsKey(fileKey))
        {
            _objectFileNameMap[fileKey]++;

            var index = _objectFileNameMap[fileKey].ToString(CultureInfo.InvariantCulture);

            // The base name ends at the last occurrence of the extension. If the extension is null
            // or whitespace, the whole name is kept and the suffix is appended at the end, e.g.
            // "notes" becomes "notes_1".
            var newFileName = fileName.Substring(0, extention.IsNullOrWhiteSpace() ? fileName.Length : fileName.LastIndexOf(extention));

            fileName = $"{newFileName}_{index}{extention}";
        }
        else
        {
            _objectFileNameMap[fileKey] = 0;
        }

        return fileName;
    }
}
