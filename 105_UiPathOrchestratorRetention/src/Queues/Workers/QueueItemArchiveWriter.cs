/*
 * Packs a batch of queue items into a zip and uploads it to the retention setting's bucket.
 * WriteAsync takes one UTC timestamp, projects the items to archive models, decrypting payloads
 * first for encrypted queues, and writes a metadata.json entry and a data.csv entry into a
 * temporary file. It then rewinds that file, uploads it to a timestamped path and returns the
 * path. If the setting's bucket id no longer resolves to a bucket, the setting is removed and an
 * InvalidOperationException ends the write before any upload.
 */
using System.Data.Entity;
using System.IO;
using System.IO.Compression;
using Abp.Dependency;
using Abp.Domain.Uow;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Buckets;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Services.Blobs;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

/// <summary>
/// ITransientDependency makes ABP build a new instance for each resolution.
/// </summary>
internal sealed class QueueItemArchiveWriter : IQueueItemArchiveWriter, ITransientDependency
{
    private readonly BucketsManager _bucketsManager;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IQueueRetentionDatabase _database;

    private readonly IDataProtectionService _dataProtectionService;

    public QueueItemArchiveWriter(
        BucketsManager bucketsManager,
        IUnitOfWorkManager unitOfWorkManager,
        IQueueRetentionDatabase database,
        IDataProtectionService dataProtectionService)
    {
        _bucketsManager = bucketsManager;
        _unitOfWorkManager = unitOfWorkManager;
        _database = database;
        _dataProtectionService = dataProtectionService;
    }

    public async Task<BlobFilePath> WriteAsync(
        UiQueueRetentionSetting retention,
        IEnumerable<UiArchivableQueueItem> entities,
        CancellationToken cancellationToken)
    {
        // Taken once, so every step of this write names its output from the same instant.
        var timestamp = DateTime.UtcNow;

        var tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // The GUID-named temp file holds the whole archive. DeleteOnClose removes it when this
        // stream is disposed at the end of WriteAsync, and that happens on failure too.
        using var fileStream = File.Create(tempFilePath, 4096, FileOptions.DeleteOnClose);

        var models = await GetModelsAsync(retention, entities);
        await WriteTempFileAsync(retention, fileStream, models, timestamp);
        // Writing leaves the position at the end of the file; without the rewind the upload would
        // start reading after all the data.
        fileStream.Seek(0, SeekOrigin.Begin);

        return await UploadTempFileAsync(retention, fileStream, timestamp);
    }

    private static BlobFilePath GetTargetPath(UiQueueRetentionSetting retention, DateTime timestamp)
    {
        // Example: key K gives Archive\Queues\Queue-K\ followed by the timestamp to the
        // millisecond and .zip, parsed from this backslash form.
        return BlobFilePath.Parse($@"Archive\Queues\Queue-{retention.QueueDefinition.Key}\{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.zip");
    }

    private static string GetFileName(UiQueueRetentionSetting retention, DateTime timestamp)
    {
        return $"Queue-{retention.QueueDefinition.Key}-{timestamp:yyyy-MM-dd-HH-mm-ss-fff}.csv";
    }

    private static async Task WriteTempFileAsync(
        UiQueueRetentionSetting retention,
        FileStream fileStream,
        IEnumerable<QueueItemArchiveModel> models,
        DateTime timestamp)
    {
        // leaveOpen is true. Disposing the archive when this method returns writes the zip's
        // central directory but keeps the file open, because closing the file would delete it
        // before upload.
        using var archive = new ZipArchive(fileStream, ZipArchiveMode.Create, true);

        // In Create mode only one entry may be open at a time, so each helper disposes its entry
        // stream before the next entry is created.
        await AddMetadataAsync(archive, retention);
        await AddContentsAsync(archive, models);
    }

    private static async Task AddMetadataAsync(ZipArchive archive, UiQueueRetentionSetting retention)
    {
        var entry = archive.CreateEntry("metadata.json");
        using var stream = entry.Open();

        using var streamWriter = new StreamWriter(stream);
        using var jsonWriter = new JsonTextWriter(streamWriter);
        jsonWriter.Formatting = Formatting.Indented;

        // Produces a single indented object holding the queue's id, key, name and retention
        // period.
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
        // The JSON text still held in the writers' buffers reaches the entry when jsonWriter and
        // then streamWriter are disposed, before the entry stream itself is disposed.
        await stream.FlushAsync();
    }

    private static async Task AddContentsAsync(ZipArchive archive, IEnumerable<QueueItemArchiveModel> models)
    {
        var entry = archive.CreateEntry("data.csv");
        using var stream = entry.Open();

        // Dates are written as yyyy-MM-dd HH:mm:ss with no milliseconds or zone; a null date gives
        // a null cell through the ?. operator.
        var exportWriter = new CsvExportWriter<QueueItemArchiveModel>()
            .ForMember(x => x.DueDate, x => x.DueDate?.ToString("yyyy-MM-dd HH:mm:ss"))
            .ForMember(x => x.DeferDate, x => x.DeferDate?.ToString("yyyy-MM-dd HH:mm:ss"))
            .ForMember(x => x.StartProcessing, x => x.StartProcessing?.ToString("yyyy-MM-dd HH:mm:ss"))
            .ForMember(x => x.EndProcessing, x => x.EndProcessing?.ToString("yyyy-MM-dd HH:mm:ss"));

        await exportWriter.InitializeAsync(stream);
        // The models are a deferred projection, so the copying in GetModelsAsync actually runs
        // here, while the rows are appended.
        await exportWriter.AppendAsync(models);
        await stream.FlushAsync();
    }

    private async Task<BlobFilePath> UploadTempFileAsync(
        UiQueueRetentionSetting retention,
        FileStream fileStream,
        DateTime timestamp)
    {
        await EnsureValidTargetAsync(retention);

        var targetPath = GetTargetPath(retention, timestamp);
        await _bucketsManager.UploadBlobFileAsync(retention.Bucket.ToDescriptor(), targetPath, fileStream);
        return targetPath;
    }

    private async Task EnsureValidTargetAsync(UiQueueRetentionSetting retention)
    {
        // could not resolve the targeted bucket
        if (retention.BucketId != null && retention.Bucket == null)
        {
            await _unitOfWorkManager.WithUnitOfWorkAsync(async () =>
            {
                // Reloads the setting by queue definition id inside this unit of work and
                // reassigns the parameter, so the exception message below takes its ids from the
                // reloaded row.
                retention = await _database.QueueRetentionSettings
                    .FirstOrDefaultAsync(x => x.QueueDefinitionId == retention.QueueDefinitionId);

                _database.QueueRetentionSettings.Remove(retention);
            });

            throw new InvalidOperationException(
                $"The target Bucket {retention.BucketId} no longer exists. The archiving was disabled for Queue {retention.QueueDefinitionId}.");
        }
    }

    private async Task<IEnumerable<QueueItemArchiveModel>> GetModelsAsync(
        UiQueueRetentionSetting retention,
        IEnumerable<UiArchivableQueueItem> entities)
    {
        // For encrypted queues, SpecificData and OutputData are unprotected one value at a time
        // and written back onto the entities, and null values stay null. The projection below
        // enumerates entities a second time, so the decrypted values only show up in it if
        // entities is a materialized collection.
        if (retention.QueueDefinition.Encrypted)
        {
            foreach (var entity in entities)
            {
                entity.SpecificData = entity.SpecificData == null ? null : await _dataProtectionService.UnprotectAsync(entity.SpecificData);
                entity.OutputData = entity.OutputData == null ? null : await _dataProtectionService.UnprotectAsync(entity.OutputData);
            }
        }

        return entities.Select(entity => new QueueItemArchiveModel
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
            OutputData = entity.OutputData
        });
    }
}
