using Microsoft.Extensions.Options;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Attachment.Providers;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

/// <summary>
/// Builds the storage client of the configured provider, and the locations of attachments: one
/// bucket per tenant (so that a tenant's files go with its bucket), under the source, the object
/// type and the object's id.
/// </summary>
public class StorageClientProvider : IStorageClientProvider
{
    private readonly StorageConfiguration _storageConfiguration;
    private readonly StorageProviderRegistry _storageProviderRegistry;
    private readonly IOperationContextAccessor _operationContextAccessor;

    public StorageClientProvider(IOptions<StorageConfiguration> storageConfiguration,
        StorageProviderRegistry storageProviderRegistry,
        IOperationContextAccessor operationContextAccessor)
    {
        _storageConfiguration = storageConfiguration?.Value ?? throw new ArgumentNullException(nameof(storageConfiguration));
        _storageProviderRegistry = storageProviderRegistry ?? throw new ArgumentNullException(nameof(storageProviderRegistry));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
    }

    public IStorageClient CreateClient()
    {
        var provider = _storageConfiguration.Provider;
        if (provider == StorageProvider.CephS3)
        {
            return StorageClientProviderImplFactory.GetCephS3StorageClient(_storageConfiguration.CephS3StorageSettings);
        }

        return _storageProviderRegistry.GetFactory(provider)(GetConnectionString(provider));
    }

    /// <summary>
    /// Every provider type recorded on an attachment is served by the one configured storage; the
    /// attachment's own location says where its file is.
    /// </summary>
    public IStorageClient CreateClient(StorageClientProviderType clientProviderType) => CreateClient();

    public StorageLocation CreateStorageLocation<T>(AttachmentSource attachmentSource, T objectType, Guid objectId, string fileName, string subFolder = "") where T : Enum
    {
        var levels = new List<string> { attachmentSource.ToString(), objectType.ToString(), objectId.ToString() };
        if (!string.IsNullOrEmpty(subFolder))
        {
            levels.Add(subFolder);
        }

        return new StorageLocation
        {
            Bucket = GetTenantStorageLocation().Bucket,
            ContentPrefix = new StorageContentPrefix(levels),
            Key = fileName
        };
    }

    public StorageLocation CreateStorageLocation(AttachmentEntity attachment) => CreateStorageLocation(attachment.Location);

    public StorageLocation CreateStorageLocation(string locationJson) => locationJson.GetStorageLocationFromJson();

    public StorageLocation GetTenantStorageLocation()
    {
        var tenantKey = _operationContextAccessor.OperationContext?.TenantKey
            ?? throw new InvalidOperationException("There is no tenant in the current operation.");

        return new StorageLocation { Bucket = new StorageBucket { Name = tenantKey.ToString() } };
    }

    private string GetConnectionString(StorageProvider provider) => provider switch
    {
        StorageProvider.AzureStorage => _storageConfiguration.AzureExternalStorageSettings?.ConnectionString,
        StorageProvider.AmazonS3 or StorageProvider.AmazonS3Versioning or StorageProvider.Minio => _storageConfiguration.S3ExternalStorageSettings?.ConnectionString,
        _ => _storageConfiguration.Location
    };
}
