/*
 * Builds a CephS3StorageClient from either a connection string, parsed by the Parse extension, or
 * a ready configuration. It creates an AmazonS3Client with the configured keys and service URL.
 */
using Amazon.S3;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Attachment.Providers;

public static class StorageClientProviderImplFactory
{
    public static CephS3StorageClient GetCephS3StorageClient(string connectionString)
    {
        var config = connectionString.Parse();

        return GetCephS3StorageClient(config);
    }
    public static CephS3StorageClient GetCephS3StorageClient(CephS3StorageConfiguration storageConfig)
    {
        var configuration = new AmazonS3Config
        {
            ServiceURL = storageConfig.ServiceUrl,
            ForcePathStyle = true
        };

        var client = new AmazonS3Client(storageConfig.AccessKey, storageConfig.SecretKey, configuration);

        return new CephS3StorageClient(client);
    }
}
