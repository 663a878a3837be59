/*
 * Storage backends; FileSystem is zero, so an unset value means FileSystem.
 */
namespace UiPath.TestManagementHub.Common.Configurations;

public enum StorageProvider
{
    FileSystem,
    AzureStorage,
    Minio,
    AmazonS3,
    CephS3,
    AmazonS3Versioning
}
