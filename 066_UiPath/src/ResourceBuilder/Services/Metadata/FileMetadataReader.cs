/*
 * Loads resource metadata from a fixed embedded JSON resource, deserializes it through the
 * serializer proxy and passes the result to the metadata patcher before returning it. If the
 * resource cannot be found, the caller gets an empty list. A failed deserialization, or any error
 * while reading, is logged and rethrown to the caller.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.Metadata;

public class FileMetadataReader : ISolutionsMetadataReader
{
    /// <summary>
    /// Used only as the reader name in the structured log messages.
    /// </summary>
    private const string MetadataReaderName = nameof(FileMetadataReader);
    private readonly IEmbeddedFileReader _fileReader;
    private readonly ISerializerProxy _serializerProxy;
    private readonly ILogger<FileMetadataReader> _logger;
    private readonly IMetadataPatcher _metadataPatcher;

    public FileMetadataReader(IEmbeddedFileReader fileReader, ISerializerProxy serializerProxy,
        ILogger<FileMetadataReader> logger, IMetadataPatcher metadataPatcher)
    {
        _fileReader = fileReader;
        _serializerProxy = serializerProxy;
        _logger = logger;
        _metadataPatcher = metadataPatcher;
    }

    public async Task<List<ResourceMetadata>> GetAsync(CancellationToken cancellationToken = default)
    {
        // If the file reader returns null for this resource name, that means there is no metadata,
        // not an error. Otherwise the returned value is opened with a StreamReader below.
        var filePath = _fileReader.Read<ResourceMetadata>("Files.metadata_1762508256.json");
        if (filePath == null)
        {
            _logger.LogDebug("File content is null.");
            return new List<ResourceMetadata>();
        }

        try
        {
            using var serviceJsonStream = new StreamReader(filePath);
            var serviceJsonContent = await serviceJsonStream.ReadToEndAsync(cancellationToken);
            // Two results count as failure: TryDeserialize returning false, and a successful call
            // that yields null. The SerializationException thrown here is caught below, logged
            // again with the exception attached, and rethrown.
            if (!_serializerProxy.TryDeserialize(serviceJsonContent, out List<ResourceMetadata>? metadataValues) ||
                metadataValues == null)
            {
                _logger.LogError("Failed to deserialize metadata from {readerName} reader.", MetadataReaderName);
                throw new SerializationException();
            }

            return _metadataPatcher.Patch(metadataValues);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load metadata from {readerName} reader.", MetadataReaderName);
            // The bare `throw;` keeps the original stack trace, and callers see the failure rather
            // than an empty list.
            throw;
        }
    }
}
