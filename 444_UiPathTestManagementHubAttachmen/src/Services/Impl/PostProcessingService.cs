/*
 * Turns an uploaded TaskCapture archive attachment into separate attachments. The event is
 * checked, the archive blob is read and unpacked by the task capture processor, and each extracted
 * file is written to storage and recorded as a new active attachment. Older active TaskCapture
 * attachments of the same object are then deactivated. Storage writes and database changes share
 * one transactional unit of work that is saved and then completed. Depending on configuration, the
 * archive and its own row are removed afterwards, and on an update the rows with the old
 * correlation id are deactivated.
 */
using System.Runtime.ExceptionServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Transactional;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Attachment.Services.Impl
{
    /// <summary>
    /// With the automatic unit of work off, ProcessTaskCaptureAttachment opens its own
    /// transactional unit of work and both saves and completes it itself.
    /// </summary>
    [UnitOfWork(enabled:false, reason:"Disabled because of attachments post processing inside ProcessAsync is communicating with storageClientProvider in the scope of the transaction.")]
    public class PostProcessingService : BaseEntityWithIdService<AttachmentDbContext, AttachmentEntity, UiPath.TestManagementHub.Attachment.Abstractions.DTOs.AttachmentDto>, IPostProcessingService
    {
        /// <summary>
        /// Only DeleteZipAfterExtraction is read from it, to decide whether the archive blob and
        /// its row are removed.
        /// </summary>
        private readonly TaskCaptureConfiguration _taskCaptureConfiguration;
        private readonly IStorageClientProvider _storageClientProvider;
        private readonly ITaskCaptureProcessor _taskCaptureProcessor;

        public PostProcessingService(
            IDbContextProvider<AttachmentDbContext> dbContextProvider,
            IServiceUtilities<PostProcessingService> serviceUtilities,
            IOptions<TaskCaptureConfiguration> taskCaptureConfiguration,
            ITaskCaptureProcessor taskCaptureProcessor,
            IStorageClientProvider storageClientProvider) : base(dbContextProvider, serviceUtilities)
        {
            // This throws if either the options wrapper or its Value is null.
            _taskCaptureConfiguration = taskCaptureConfiguration?.Value ?? throw new ArgumentNullException(nameof(taskCaptureConfiguration));
            _storageClientProvider = storageClientProvider ?? throw new ArgumentNullException(nameof(storageClientProvider));
            _taskCaptureProcessor = taskCaptureProcessor ?? throw new ArgumentNullException(nameof(taskCaptureProcessor));
        }

        public async Task<bool> ProcessAsync(AttachmentCreatedOrUpdated message)
        {
            // New rows copy CorrelationId, and replaced rows are later matched by correlation id,
            // so an event without one returns false before any logging or storage access.
            if (message == null || message.CorrelationId == Guid.Empty)
            {
                return false;
            }

            _logger.LogInformation($"Trying to process file: {message}");
            
            // A false result here means nothing was done and is not a failure.
            if (!message.NeedsPostUploadTreatment)
            {
                _logger.LogInformation("Needs no further postprocessing.");
                return false;
            }

            if (message.AttachmentSource == AttachmentSource.TaskCapture)
            {
                return await ProcessTaskCaptureAttachment(message);
            }

            throw new NotImplementedException();
        }

        private async Task<bool> ProcessTaskCaptureAttachment(AttachmentCreatedOrUpdated message)
        {
            // Location must hold JSON that parses to a storage location, so an empty value returns
            // false before the database or storage is touched.
            if (string.IsNullOrEmpty(message.Location) || string.IsNullOrEmpty(message.FileName))
            {
                _logger.LogWarning("A request was made to process a TaskCapture attachment but the location or filename were not provided." +
                                   $"Location: {message.Location}, FileName: {message.FileName}");
                return false;
            }

            // This row is the archive itself, looked up by message.Id, and it is the row removed
            // when DeleteZipAfterExtraction applies.
            var attachment = await GetQueryable().FirstOrDefaultAsync(a => a.Id == message.Id, CancellationToken);
            if (attachment == null)
            {
                throw new CustomNotFoundException(ErrorCodes.Attachments_Attachment_Not_Found, new KeyValuePair<string, object>("id", message.Id));
            }

            // The using statement disposes the unit of work on every exit: normal return, the
            // early false return, and the rethrow.
            using var transactionUow = CreateTransactionUow();

            TransactionalStorageClient storageClient = null;
            StorageLocation blobLocation = null;
            IList<IZipFileStream> extractedFiles = null;
            var dbContext = GetDbContext();
            var extractionFailed = false;
            try
            {
                var provider = _storageClientProvider.CreateClient();
                // Writes and deletes go through storageClient, which is tied to the unit of work.
                // The archive itself is read through the plain provider.
                storageClient = transactionUow.AttachTransactionalStorage(provider, CancellationToken);
                
                blobLocation = message.Location.GetStorageLocationFromJson();
                var blobStream = await provider.GetObjectStreamAsync(blobLocation, CancellationToken);
                // The archive stream is disposed when the try block is left, so it is already
                // closed before the finally block runs.
                await using var zipStream = blobStream;
                
                if (!_taskCaptureProcessor.TryProcess(zipStream, out extractedFiles))
                {
                    return false;
                }
                
                List<AttachmentEntity> newAttachments = new List<AttachmentEntity>();
                foreach (var extractedFile in extractedFiles)
                {
                    // The GUID prefix keeps keys distinct, so two extracted files both named
                    // image.png get different storage keys, while the new rows keep the plain file
                    // name.
                    var uniqueFileNameWithExtension = $"{Guid.NewGuid()}-{extractedFile.FileName}";
                    var fileLocation = _storageClientProvider.CreateStorageLocation<ObjectType>(
                        AttachmentSource.TaskCapture,
                        attachment.ObjectType,
                        attachment.ObjectId, 
                        uniqueFileNameWithExtension);
                    await storageClient.WriteObjectAsync(fileLocation, extractedFile.Content);
                    // The size comes from the extracted stream's Length, and only an entry named
                    // exactly document.json is marked hidden.
                    newAttachments.Add(CreateAttachmentEntity(message, extractedFile.FileName, extractedFile.Content.Length, fileLocation,
                        hidden: String.Equals(extractedFile.FileName, "document.json")));
                }
                
                foreach (var attachmentEntity in newAttachments)
                {
                    // These rows are only tracked here. They are written by SaveChangesAsync in
                    // the finally block.
                    dbContext.Attachments.Add(attachmentEntity);
                }
                
                // An EF Core query runs against the database and does not return entities that are
                // added but unsaved, so the rows just added stay active and only previously stored
                // rows are deactivated.
                var oldAttachmentEntities = await GetQueryable().Where(elem =>
                    elem.ObjectId == message.ObjectId
                    && elem.IsActive == true
                    && elem.Source == AttachmentSource.TaskCapture).ToListAsync(CancellationToken);

                foreach (var oldAttachmentEntity in oldAttachmentEntities)
                {
                    oldAttachmentEntity.IsActive = false;
                }
            }
            catch (Exception e)
            {
                // Only the message text is logged. The bare throw keeps the original stack trace.
                _logger.LogError($"Failed to PostProcess file {message.Location}. Reason: {e.Message}");
                extractionFailed = true;
                throw;
            }
            finally
            {
                // The finally block also runs after the early return when TryProcess fails, where
                // the archive can still be deleted and the changes saved. After a caught exception
                // the archive is kept and the exception is rethrown, so CompleteAsync is reached
                // only when the try finishes.
                if (_taskCaptureConfiguration.DeleteZipAfterExtraction && blobLocation != null && !extractionFailed)
                {
                    // blobLocation is non-null only once the location JSON has parsed. The delete
                    // goes through the transactional client, and the archive's row is removed in
                    // the same save.
                    await storageClient.DeleteObjectAsync(blobLocation);
                    dbContext.Attachments.Remove(attachment);
                }

                if (message.Update && message.OldCorrelationId.HasValue)
                {
                    // This runs whether or not extraction succeeded, and like the earlier query it
                    // only finds rows already stored in the database.
                    var existingAttachmentEntities = await dbContext.Attachments.Where(elem =>
                        elem.ObjectId == message.ObjectId
                        && elem.CorrelationId == message.OldCorrelationId.Value).ToListAsync(CancellationToken);

                    foreach (var existingAttachmentEntity in existingAttachmentEntities)
                    {
                        _logger.LogInformation($"Inactivating attachment with id {existingAttachmentEntity.Id} because it is replaced.");
                        existingAttachmentEntity.IsActive = false;
                    }
                }
                
                // All tracked changes are flushed here in one call, whatever path reached the
                // finally block.
                await transactionUow.SaveChangesAsync(CancellationToken);
            }

            // Completion follows the save, so blob writes and rows are committed together.
            await transactionUow.CompleteAsync(CancellationToken);

            // The extracted content streams are disposed only after completion, once their data
            // has been written.
            if (extractedFiles != null)
            {
                foreach (var extractedFile in extractedFiles)
                {
                    await extractedFile.Content.DisposeAsync();
                }
            }
            
            return true;
        }

        /// <summary>
        /// Every new row is active and marked TaskCapture, with ObjectType set to Execution.
        /// FileExtension comes from Path.GetExtension, for example ".pdf" for report.pdf and an
        /// empty string for a name with no dot.
        /// </summary>
        private AttachmentEntity CreateAttachmentEntity(AttachmentCreatedOrUpdated message, string fileName, long fileSize, StorageLocation location,
            bool hidden)
        {
            return new AttachmentEntity
            {
                IsActive = true,
                IsHidden = hidden,
                CreatedBy = message.CreatedBy,
                Created = DateTime.UtcNow,
                Source = AttachmentSource.TaskCapture,
                ObjectType = ObjectType.Execution,
                FileName = fileName,
                Location = location.ToJson(),
                ObjectId = message.ObjectId,
                FileSize = fileSize,
                FileExtension = Path.GetExtension(fileName),
                CorrelationId = message.CorrelationId,
                ProjectId = message.ProjectId,
                StorageClientProviderType = StorageClientProviderType.Storage
            }.WithTenantId(_operationContextAccessor);
        }
    }
}
