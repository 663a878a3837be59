/*
 * Turns an intermediary storage URI into the storage type, container name and connection string
 * that the exporter and writer factory expect. FromSasUrl handles Azure container SAS URLs, and
 * FromDirectory handles local file URIs, where the last path segment acts as the container. The
 * private constructor means instances come only from these two methods.
 */
using System.Globalization;
using Azure.Storage.Blobs;

namespace UiPath.Orchestrator.TenantMigrations.Helpers;

internal class StorageConnectionInformation
{
    /// <summary>
    /// Builds an Azure Storage connection string from the blob endpoint and the SAS token.
    /// </summary>
    private const string ConnectionStringTemplate = "BlobEndpoint={0};SharedAccessSignature={1}";

    public string Type { get; private init; } = null!;
    public string ContainerName { get; private init; } = null!;
    public string ConnectionString { get; private init; } = null!;
    
    private StorageConnectionInformation() {}

    public static StorageConnectionInformation FromSasUrl(Uri sasContainerUrl)
    {
        if (sasContainerUrl is null or { IsAbsoluteUri: false })
        {
            throw new ArgumentException("Invalid container URL", nameof(sasContainerUrl));
        }
        
        var sasConnectionInformation = new BlobUriBuilder(sasContainerUrl);
        // The SAS text is percent-decoded before it is placed in the connection string.
        var decodedSas = Uri.UnescapeDataString(sasConnectionInformation.Sas.ToString());
        
        return new StorageConnectionInformation
        {
            Type = "Azure",
            ContainerName = sasConnectionInformation.BlobContainerName,
            ConnectionString = string.Format(
                CultureInfo.InvariantCulture, ConnectionStringTemplate,
                sasConnectionInformation.Scheme + "://" + sasConnectionInformation.Host, decodedSas)
        };

    }

    public static StorageConnectionInformation FromDirectory(Uri directoryPath)
    {
        if (directoryPath is null or { IsFile: false })
        {
            throw new ArgumentException("Invalid FileSystem path", nameof(directoryPath));
        }
        
        return new StorageConnectionInformation
        {
            Type = "FileSystem",
            ContainerName = directoryPath.Segments.Last(),
            ConnectionString = string.Concat(directoryPath.Segments[..^1]).Trim('/'),
        };
    }
}
