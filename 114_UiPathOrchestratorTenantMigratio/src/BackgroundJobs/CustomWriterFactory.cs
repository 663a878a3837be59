/*
 * Creates JSON storage writers over either Azure Blob storage or a file-system directory, chosen
 * by a type string. The two-argument overload fills in the default hashing algorithm and encoding.
 */
using System.Text;
using Azure.Storage.Blobs;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.FileSystem;
using UiPath.DatabaseOperations.DataMigration;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

public class CustomWriterFactory : IStorageWriterFactory
{
    public IStorageWriter CreateWriter(string type, string connectionString)
    {
        return CreateWriter(type, connectionString, DefaultValues.Hashing.HashingAlgorithmName, DefaultValues.Encoding);
    }

    public IStorageWriter CreateWriter(string type, string connectionString, string hashAlgorithmName, Encoding encoding)
    {
        // The storage client decides where the data goes, while JsonStorageHandler applies the
        // given hash algorithm and encoding.
        return new JsonStorageHandler(CreateStorageClient(type, connectionString), hashAlgorithmName, encoding);
    }
    
    /// <summary>
    /// "Azure" and "FileSystem" are the Type values that StorageConnectionInformation produces. Any
    /// other string throws NotImplementedException, so no writer is created.
    /// </summary>
    private static IStorageClient CreateStorageClient(string type, string connectionString) => type switch
    {
        "Azure" => new AzureStorageClient(new BlobServiceClient(connectionString)),
        "FileSystem" => new FileSystemStorageClient(connectionString),
        _ => throw new NotImplementedException()
    };
}
