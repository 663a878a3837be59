using System.IO;
using System.IO.Compression;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Storage;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// Writes a batch of retained items as a zip (metadata.json describing the resource, data.csv
/// with one row per item) into a temporary file that is removed when closed, then uploads it: by
/// default into the tenant's storage at the writer's target path.
/// </summary>
public abstract class BaseRetentionPolicyWriter<TModel, TSetting, TEntity>
    where TSetting : UiRetentionSetting
{
    protected BaseRetentionPolicyWriter(IUnitOfWorkManager unitOfWorkManager, IStorageManager storageManager, ITenantCache tenantCache)
    {
        UnitOfWorkManager = unitOfWorkManager;
        StorageManager = storageManager;
        TenantCache = tenantCache;
    }

    protected IUnitOfWorkManager UnitOfWorkManager { get; }

    protected IStorageManager StorageManager { get; }

    protected ITenantCache TenantCache { get; }

    public async Task<BlobFilePath> WriteAsync(TSetting retention, IEnumerable<TEntity> entities, CancellationToken cancellationToken)
    {
        var timestamp = DateTime.UtcNow;
        var tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        using var fileStream = File.Create(tempFilePath, 4096, FileOptions.DeleteOnClose);

        var models = await GetModelsAsync(entities, retention);
        using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Create, true))
        {
            using (var stream = archive.CreateEntry("metadata.json").Open())
            using (var streamWriter = new StreamWriter(stream))
            using (var jsonWriter = new JsonTextWriter(streamWriter) { Formatting = Formatting.Indented })
            {
                await WriteResourceJsonAsync(retention, jsonWriter);
            }

            using (var stream = archive.CreateEntry("data.csv").Open())
            {
                var exportWriter = CreateExportWriter();
                exportWriter.WriteHeader(stream);
                exportWriter.WriteRows(stream, models);
            }
        }

        cancellationToken.ThrowIfCancellationRequested();
        fileStream.Seek(0, SeekOrigin.Begin);
        return await UploadTempFileAsync(retention, fileStream, timestamp);
    }

    protected abstract Task<IEnumerable<TModel>> GetModelsAsync(IEnumerable<TEntity> entities, TSetting retention);

    protected abstract Task WriteResourceJsonAsync(TSetting retention, JsonTextWriter jsonWriter);

    protected abstract BlobFilePath GetTargetPath(TSetting retention, DateTime timestamp);

    protected abstract IExportWriter<TModel> CreateExportWriter();

    protected abstract Task EnsureValidTargetAsync(TSetting retention);

    /// <summary>
    /// Uploads into the tenant's own storage bucket (named by the tenant's name), at the target
    /// path.
    /// </summary>
    protected virtual async Task<BlobFilePath> UploadTempFileAsync(TSetting retention, FileStream fileStream, DateTime timestamp)
    {
        await EnsureValidTargetAsync(retention);

        var target = GetTargetPath(retention, timestamp);
        var tenant = TenantCache.Get(retention.TenantId);
        var client = await StorageManager.GetTenantClientAsync(retention.TenantId);
        var location = new StorageLocation
        {
            Bucket = StorageManager.GetTenantBucket(tenant.TenancyName),
            ContentPrefix = new StorageContentPrefix(target.Segments.Take(target.Segments.Length - 1)),
            Key = target.FileName,
        };

        await client.WriteObjectAsync(location, fileStream);
        return target;
    }
}
