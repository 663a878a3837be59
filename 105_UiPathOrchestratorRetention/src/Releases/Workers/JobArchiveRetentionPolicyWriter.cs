using System.Data.Entity;
using System.Globalization;
using System.IO;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Services.Blobs;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Retention.Abstractions;
using UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;
using UiPath.Orchestrator.Storage;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

/// <summary>
/// Writes the archive of a process's jobs (their columns and histories) into the retention
/// setting's bucket under Archive; a setting whose bucket is gone is removed and the batch fails.
/// </summary>
internal sealed class JobArchiveRetentionPolicyWriter : BaseRetentionPolicyWriter<JobArchiveRetentionPolicyModel, UiReleaseRetentionSetting, UiArchivableJob>
{
    private readonly BucketsManager _bucketsManager;
    private readonly IReleaseRetentionTables _database;

    public JobArchiveRetentionPolicyWriter(BucketsManager bucketsManager, IStorageManager storageManager, IUnitOfWorkManager unitOfWorkManager, IReleaseRetentionTables database, ITenantCache tenantCache)
        : base(unitOfWorkManager, storageManager, tenantCache)
    {
        _bucketsManager = bucketsManager;
        _database = database;
    }

    protected override Task<IEnumerable<JobArchiveRetentionPolicyModel>> GetModelsAsync(IEnumerable<UiArchivableJob> entities, UiReleaseRetentionSetting retention)
    {
        return Task.FromResult(entities.Select(entity => new JobArchiveRetentionPolicyModel
        {
            JobId = entity.JobId,
            JobKey = entity.JobKey,
            Reference = entity.Reference,
            State = entity.State,
            CreationTime = entity.CreationTime,
            StartTime = entity.StartTime,
            EndTime = entity.EndTime,
            History = entity.History,
        }));
    }

    protected override Task WriteResourceJsonAsync(UiReleaseRetentionSetting retention, JsonTextWriter jsonWriter)
    {
        jsonWriter.WriteStartObject();
        jsonWriter.WritePropertyName("process-id");
        jsonWriter.WriteValue(retention.ReleaseId);
        jsonWriter.WritePropertyName("process-key");
        jsonWriter.WriteValue(retention.Release?.Key);
        jsonWriter.WritePropertyName("process-name");
        jsonWriter.WriteValue(retention.Release?.Name);
        jsonWriter.WritePropertyName("retention-period");
        jsonWriter.WriteValue(retention.Period);
        jsonWriter.WriteEndObject();
        return Task.CompletedTask;
    }

    protected override BlobFilePath GetTargetPath(UiReleaseRetentionSetting retention, DateTime timestamp)
        => BlobFilePath.Parse($"Archive\\Releases\\Release-{retention.Release?.Key}\\{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.zip");

    protected override IExportWriter<JobArchiveRetentionPolicyModel> CreateExportWriter()
    {
        return new CsvExportWriter<JobArchiveRetentionPolicyModel>()
            .ForMember(x => x.CreationTime, x => x.CreationTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
            .ForMember(x => x.StartTime, x => x.StartTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture))
            .ForMember(x => x.EndTime, x => x.EndTime?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.CurrentCulture));
    }

    protected override async Task EnsureValidTargetAsync(UiReleaseRetentionSetting retention)
    {
        if (retention.BucketId != null && retention.Bucket == null)
        {
            await UnitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                var stored = await _database.ReleaseRetentionSettings.Where(x => x.ReleaseId == retention.ReleaseId).FirstOrDefaultAsync();
                if (stored != null)
                {
                    _database.ReleaseRetentionSettings.Remove(stored);
                }
            });

            throw new InvalidOperationException($"The target Bucket {retention.BucketId} no longer exists. The archiving was disabled for Release {retention.ReleaseId}.");
        }
    }

    protected override async Task<BlobFilePath> UploadTempFileAsync(UiReleaseRetentionSetting retention, FileStream fileStream, DateTime timestamp)
    {
        await EnsureValidTargetAsync(retention);
        var target = GetTargetPath(retention, timestamp);
        await _bucketsManager.UploadBlobFileAsync(retention.Bucket, target, fileStream);
        return target;
    }
}
