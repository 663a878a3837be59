/*
 * Turns staged rows for deleted queue items into CSV export rows and chooses where the zip of
 * those rows is stored, supplying the queue-specific steps of a generic retention writer. Unlike
 * the archive writer, it does no decryption and keeps only identity, status and timing columns.
 * Its files go under a Deleted folder keyed by queue. If a setting names a bucket but has no
 * bucket attached, the setting is removed and the run fails. Uploading is left to the base writer,
 * since no upload step is overridden here.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.DataContracts.Queues;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Storage;

namespace UiPath.Orchestrator.Retention.Queues.Workers
{
    internal sealed class QueueItemDeleteRetentionPolicyWriter : BaseRetentionPolicyWriter<QueueItemDeleteRetentionPolicyModel, UiQueueRetentionSetting, UiDeletableQueueItem>
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IQueueRetentionTables _database;

        public QueueItemDeleteRetentionPolicyWriter(IUnitOfWorkManager unitOfWorkManager, IQueueRetentionTables database, IStorageManager storageManager, ITenantCache tenantCache)
            : base(unitOfWorkManager, storageManager, tenantCache)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _database = database;
        }

        /// <summary>
        /// The projection is synchronous and wrapped in a completed task. A null QueueItemId
        /// becomes -1, a null key becomes Guid.Empty and a null status becomes Abandoned, so the
        /// non-nullable model columns always get a value.
        /// </summary>
        protected override Task<IEnumerable<QueueItemDeleteRetentionPolicyModel>> GetModelsAsync(IEnumerable<UiDeletableQueueItem> entities, UiQueueRetentionSetting retention)
        {
            return Task.FromResult<IEnumerable<QueueItemDeleteRetentionPolicyModel>>(entities.Select(entity => new QueueItemDeleteRetentionPolicyModel
            {
                QueueItemId = entity.QueueItemId ?? -1,
                QueueItemKey = entity.QueueItemKey ?? Guid.Empty,
                Reference = entity.Reference,
                Status = entity.Status ?? ProcessingStatus.Abandoned,
                StartProcessing = entity.StartProcessing,
                EndProcessing = entity.EndProcessing,
                CreationTime = entity.CreationTime,
            }));
        }

        /// <summary>
        /// Writes the same queue header object as the archive writer: id, key, name and retention
        /// period.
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
            // The path is Deleted\Queues\Queue-<queue key>\<timestamp>.zip, with millisecond
            // precision. The Deleted root keeps these files apart from archive files for the same
            // queue.
            return BlobFilePath.Parse($@"Deleted\Queues\Queue-{retention.QueueDefinition.Key}\{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.zip");
        }

        /// <summary>
        /// Only the start and end times get an explicit yyyy-MM-dd HH:mm:ss format. CreationTime
        /// has no ForMember entry, so the CSV writer's own conversion writes it.
        /// </summary>
        protected override IExportWriter<QueueItemDeleteRetentionPolicyModel> CreateExportWriter()
        {
            return new CsvExportWriter<QueueItemDeleteRetentionPolicyModel>()
                .ForMember(x => x.StartProcessing, f => f.StartProcessing?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.EndProcessing, f => f.EndProcessing?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
        }

        protected override async Task EnsureValidTargetAsync(UiQueueRetentionSetting retention)
        {
            // A BucketId with no loaded Bucket object is treated as a bucket that has been
            // removed.
            if (retention.BucketId.HasValue && retention.Bucket == null)
            {
                await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
                {
                    // Reloads and removes the queue's setting in its own unit of work. Because the
                    // captured variable is reassigned, the exception message reports the reloaded
                    // row.
                    retention = await _database.QueueRetentionSettings.Where(x => x.QueueDefinitionId == retention.QueueDefinitionId).FirstOrDefaultAsync();
                    _database.QueueRetentionSettings.Remove(retention);
                });

                // The throw follows the removal, so that queue is no longer picked up under this
                // setting.
                throw new InvalidOperationException($"The target Bucket {retention.BucketId} no longer exists. The deleting was disabled for Queue {retention.QueueDefinitionId}.");
            }
        }
    }
}
