/*
 * Turns queue items chosen for archiving into export rows and uploads the packaged file to a
 * storage bucket, supplying the queue-specific steps of a generic retention writer. When the queue
 * is encrypted, item payloads are decrypted first so the export holds readable data. Before
 * uploading, the target bucket is checked. If the setting has a bucket id but no bucket attached,
 * the queue's retention setting is removed and the run fails. Files are stored under an Archive
 * folder named after the queue key, with one zip per timestamp.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using System.Data.SqlClient;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Services.Blobs;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Storage;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    internal sealed class QueueItemArchiveRetentionPolicyWriter : BaseRetentionPolicyWriter<QueueItemArchiveRetentionPolicyModel, UiQueueRetentionSetting, UiArchivableQueueItem>
    {
        /// <summary>
        /// Used only for the final upload; the target bucket comes from the retention setting
        /// itself.
        /// </summary>
        private readonly BucketsManager _bucketsManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Retention tables, used here only to remove a queue's setting when its bucket is gone.
        /// </summary>
        private readonly IQueueRetentionTables _database;
        /// <summary>
        /// Decrypts SpecificData and OutputData for queues whose definition is marked Encrypted.
        /// </summary>
        private readonly IDataProtectionService _dataProtectionService;

        public QueueItemArchiveRetentionPolicyWriter(BucketsManager bucketsManager, IStorageManager storageManager, IUnitOfWorkManager unitOfWorkManager, IQueueRetentionTables database, ITenantCache tenantCache, IDataProtectionService dataProtectionService)
            : base(unitOfWorkManager, storageManager, tenantCache)
        {
            _bucketsManager = bucketsManager;
            _unitOfWorkManager = unitOfWorkManager;
            _database = database;
            _dataProtectionService = dataProtectionService;
        }

        /// <summary>
        /// Decrypts in place, then maps each entity one-to-one to a model. The decrypted values are
        /// written back onto the entities, so the projection below copies plaintext.
        /// </summary>
        protected override async Task<IEnumerable<QueueItemArchiveRetentionPolicyModel>> GetModelsAsync(IEnumerable<UiArchivableQueueItem> entities, UiQueueRetentionSetting retention)
        {
            // Unencrypted queues skip this loop, and their payloads are copied as stored.
            if (retention.QueueDefinition.Encrypted)
            {
                foreach (var entity in entities)
                {
                    // Null payloads stay null and are never passed to the unprotect call. Each
                    // field of each item is awaited in turn, so decryption is sequential.
                    entity.SpecificData = entity.SpecificData != null ? await _dataProtectionService.UnprotectAsync(entity.SpecificData) : null;
                    entity.OutputData = entity.OutputData != null ? await _dataProtectionService.UnprotectAsync(entity.OutputData) : null;
                }
            }

            // The projection is lazy LINQ, so it runs when the caller enumerates the result.
            return entities
                .Select(entity => new QueueItemArchiveRetentionPolicyModel
                {
                    QueueItemId = entity.QueueItemId,
                    QueueItemKey = entity.QueueItemKey,
                    Reference = entity.Reference,
                    Status = entity.Status,
                    Priority = entity.Priority,
                    DueDate = entity.DueDate,
                    DeferDate = entity.DeferDate,
                    History = entity.History,
                    Comments = entity.Comments,
                    ReviewStatus = entity.ReviewStatus,
                    ReviewerName = entity.ReviewerName,
                    RobotName = entity.RobotName,
                    StartProcessing = entity.StartProcessing,
                    EndProcessing = entity.EndProcessing,
                    ProcessingExceptionType = entity.ProcessingExceptionType,
                    ProcessingExceptionReason = entity.ProcessingExceptionReason,
                    SecondsInPreviousAttempts = entity.SecondsInPreviousAttempts,
                    RetryNumber = entity.RetryNumber,
                    SpecificData = entity.SpecificData,
                    OutputData = entity.OutputData,
                });
        }

        /// <summary>
        /// Writes one JSON object with the queue id, key, name and retention period. No step here
        /// is asynchronous, so a completed task is returned.
        /// </summary>
        protected override Task WriteResourceJsonAsync(UiQueueRetentionSetting retention, JsonTextWriter jsonWriter)
        {
            jsonWriter.WriteStartObject();
            jsonWriter.WritePropertyName("queue-id");
            jsonWriter.WriteValue(retention.QueueDefinition.Id);
            jsonWriter.WritePropertyName("queue-key");
            jsonWriter.WriteValue(retention.QueueDefinition.Key);
            jsonWriter.WritePropertyName("queue-name");
            jsonWriter.WriteValue(retention.QueueDefinition.Name);
            jsonWriter.WritePropertyName("retention-period");
            jsonWriter.WriteValue(retention.Period);
            jsonWriter.WriteEndObject();

            return Task.CompletedTask;
        }

        protected override BlobFilePath GetTargetPath(UiQueueRetentionSetting retention, DateTime timestamp)
        {
            // The path is Archive\Queues\Queue-<queue key>\<timestamp>.zip, with the timestamp
            // down to milliseconds. Two runs for the same queue get the same name only within the
            // same millisecond.
            return BlobFilePath.Parse($@"Archive\Queues\Queue-{retention.QueueDefinition.Key}\{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.zip");
        }

        /// <summary>
        /// Dates are written as year-month-day and hours:minutes:seconds. In a custom format the
        /// colon is the culture's time separator, so that character follows CurrentCulture. Members
        /// without a ForMember entry use the CSV writer's own conversion.
        /// </summary>
        protected override IExportWriter<QueueItemArchiveRetentionPolicyModel> CreateExportWriter()
        {
            return new CsvExportWriter<QueueItemArchiveRetentionPolicyModel>()
                .ForMember(x => x.DueDate, f => f.DueDate?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.DeferDate, f => f.DeferDate?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.StartProcessing, f => f.StartProcessing?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.EndProcessing, f => f.EndProcessing?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// A setting that has a BucketId but no Bucket object is treated as pointing at a bucket
        /// that no longer exists.
        /// </summary>
        protected override async Task EnsureValidTargetAsync(UiQueueRetentionSetting retention)
        {
            if (retention.BucketId.HasValue && retention.Bucket == null)
            {
                await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
                {
                    // Reloads the setting by queue definition in its own unit of work and removes
                    // it, which disables archiving for that queue. The captured variable is
                    // reassigned, so the exception message below reports the reloaded row.
                    retention = await _database.QueueRetentionSettings.Where(x => x.QueueDefinitionId == retention.QueueDefinitionId).FirstOrDefaultAsync();
                    _database.QueueRetentionSettings.Remove(retention);
                });

                // Throwing after the removal stops the run, so nothing is uploaded to the missing
                // bucket.
                throw new InvalidOperationException($"The target Bucket {retention.BucketId} no longer exists. The archiving was disabled for Queue {retention.QueueDefinitionId}.");
            }
        }

        protected override async Task<BlobFilePath> UploadTempFileAsync(UiQueueRetentionSetting retention, FileStream fileStream, DateTime timestamp)
        {
            // Checks the bucket first, so a missing one fails before any bytes are sent.
            await EnsureValidTargetAsync(retention);
            var target = GetTargetPath(retention, timestamp);
            // Returns the same path GetTargetPath computed, so the caller knows where the file
            // landed.
            await _bucketsManager.UploadBlobFileAsync(retention.Bucket, target, fileStream);
            return target;
        }
    }
}
