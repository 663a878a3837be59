/*
 * Builds the archive for the jobs that one release retention setting is about to delete. Deletable
 * job records are projected into report rows for a CSV export. The setting itself is described in
 * a small JSON object, and the archive is named after the release key and a timestamp. Before
 * writing, `EnsureValidTargetAsync` checks that a configured bucket still exists. If the bucket is
 * gone, it removes the setting and throws.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Abp.MultiTenancy;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Storage;

namespace UiPath.Orchestrator.Retention.Releases.Workers
{
    internal sealed class JobDeleteRetentionPolicyWriter :
        BaseRetentionPolicyWriter<JobDeleteRetentionPolicyModel, UiReleaseRetentionSetting, UiDeletableJob>
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Used only to find and remove the retention setting when its target bucket has
        /// disappeared.
        /// </summary>
        private readonly IReleaseRetentionTables _database;

        public JobDeleteRetentionPolicyWriter(IUnitOfWorkManager unitOfWorkManager, IReleaseRetentionTables database, IStorageManager storageManager, ITenantCache tenantCache)
            : base(unitOfWorkManager, storageManager, tenantCache)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _database = database;
        }

        /// <inheritdoc />
        protected override Task WriteResourceJsonAsync(UiReleaseRetentionSetting retention, JsonTextWriter jsonWriter)
        {
            // Writes a single flat object, for example {"process-id": 12, "process-key": ...,
            // "process-name": ..., "retention-period": 30}, describing which release and which
            // period produced the archive.
            jsonWriter.WriteStartObject();
            {
                jsonWriter.WritePropertyName("process-id");
                jsonWriter.WriteValue(retention.ReleaseId);

                jsonWriter.WritePropertyName("process-key");
                jsonWriter.WriteValue(retention.Release.Key);

                jsonWriter.WritePropertyName("process-name");
                // The null-conditional writes a JSON null for the name when the release navigation
                // is not loaded.
                jsonWriter.WriteValue(retention.Release?.Name);

                jsonWriter.WritePropertyName("retention-period");
                jsonWriter.WriteValue(retention.Period);
            }
            jsonWriter.WriteEndObject();

            return Task.CompletedTask;
        }

        /// <inheritdoc />
        protected override BlobFilePath GetTargetPath(UiReleaseRetentionSetting retention, DateTime timestamp)
        {
            // The path is built from the release key and the timestamp formatted to milliseconds,
            // so repeated runs for one release produce distinct file names. With a null release,
            // the folder segment is just "Release-".
            return BlobFilePath.Parse($"Deleted\\Releases\\Release-{retention.Release?.Key}\\{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.zip");
        }

        /// <inheritdoc />
        protected override IExportWriter<JobDeleteRetentionPolicyModel> CreateExportWriter()
        {
            // The three nullable times are rendered as "yyyy-MM-dd HH:mm:ss". A null time stays
            // null through `?.`, so its cell is empty instead of a default date.
            return new CsvExportWriter<JobDeleteRetentionPolicyModel>()
                .ForMember(x => x.CreationTime, x => x.CreationTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.StartTime, x => x.StartTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
                .ForMember(x => x.EndTime, x => x.EndTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
        }

        protected override async Task EnsureValidTargetAsync(UiReleaseRetentionSetting retention)
        {
            // A bucket id with no loaded bucket entity means the target storage was removed. The
            // setting is deleted in its own unit of work, so the removal is committed before the
            // exception stops this run.
            if (retention.BucketId != null && retention.Bucket == null)
            {
                await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
                {
                    // `retention` is reassigned to the tracked entity so that `Remove` acts on a
                    // context-owned instance. The exception message below therefore reads the
                    // reloaded setting's values.
                    retention = await _database.ReleaseRetentionSettings.Where(x => x.ReleaseId == retention.ReleaseId).FirstOrDefaultAsync();
                    _database.ReleaseRetentionSettings.Remove(retention);
                });

                throw new InvalidOperationException($"The target Bucket {retention.BucketId} no longer exists. The deleting was disabled for Queue {retention.ReleaseId}.");
            }
        }

        /// <inheritdoc />
        protected override Task<IEnumerable<JobDeleteRetentionPolicyModel>> GetModelsAsync(IEnumerable<UiDeletableJob> entities, UiReleaseRetentionSetting retention)
        {
            // `Select` is lazy: the task completes at once, and the projection runs only when the
            // caller enumerates the result. It runs again on each enumeration.
            return Task.FromResult(entities.Select(
                entity => new JobDeleteRetentionPolicyModel
                {
                    JobId = entity.JobId,
                    JobKey = entity.JobKey,
                    Reference = entity.Reference,
                    State = entity.State,
                    StartTime = entity.StartTime,
                    EndTime = entity.EndTime,
                    CreationTime = entity.CreationTime,
                }));
        }
    }
}
