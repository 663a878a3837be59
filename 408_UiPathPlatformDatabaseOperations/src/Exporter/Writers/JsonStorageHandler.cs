/*
 * Writes export metadata, row batches, and raw streams to a storage client, and reads JSON blobs
 * back. Metadata and batches are wrapped in a JsonStream over the matching serializer. The
 * checksum is read only after the client has consumed the stream, because JsonStream computes it
 * from the bytes it produces. Reads wrap the blob stream in a RawDataStream, so the same hash
 * algorithm and encoding yield a checksum alongside the deserialized object.
 */
using System.Text;
using Newtonsoft.Json;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Storage.Client;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers
{
    /// <summary>
    /// Storage handler that writes the metadata of the export as a json stream to a storage provider
    /// </summary>
    public class JsonStorageHandler : IStorageWriter, IStorageReader
    {
        private readonly IStorageClient _client;
        private readonly string _hashAlgorithmName;
        private readonly Encoding _encoding;

        public JsonStorageHandler(IStorageClient client, string hashAlgorithmName, Encoding encoding)
        {
            _client = client;
            _hashAlgorithmName = hashAlgorithmName;
            _encoding = encoding;
        }

        public async Task<string> WriteToStorageAsync(ExportMetadata exportMetadata, StorageLocation location,
            CancellationToken cancellationToken)
        {
            using var serializer = new MetadataSerializer(exportMetadata, _encoding);
            using var stream = new JsonStream(serializer, _hashAlgorithmName, _encoding);

            // The checksum is taken only after the client finishes writing.
            await _client.WriteObjectAsync(location, stream, cancellationToken);

            return stream.Checksum;
        }

        public async Task<string> WriteToStorageAsync(IEnumerable<Dictionary<string, object>> dataBatch, StorageLocation location,
            CancellationToken cancellationToken)
        {
            using var serializer = new TableDataSerializer(dataBatch, _encoding);
            using var stream = new JsonStream(serializer, _hashAlgorithmName, _encoding);

            await _client.WriteObjectAsync(location, stream, cancellationToken);

            return stream.Checksum;
        }

        /// <summary>
        /// The caller's stream is written as-is, and its own checksum is returned. A null stream
        /// throws before any write.
        /// </summary>
        public async Task<string> WriteToStorageAsync(RawDataStream stream, StorageLocation location,
            CancellationToken cancellationToken)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            await _client.WriteObjectAsync(location, stream, cancellationToken);

            return stream.Checksum;
        }

        public async Task<StorageReaderResult<T>> GetBlobDataAsync<T>(StorageLocation location, CancellationToken cancellationToken)
        {
            await using var blobStream = await _client.GetObjectStreamAsync(location, cancellationToken);
            // The wrapper sits between the blob and the reader, so the bytes consumed during
            // deserialization feed its checksum.
            await using var streamWrapper = new RawDataStream(blobStream, initialContent: null, hashAlgorithmName: _hashAlgorithmName, encoding: _encoding);
            using var streamReader = new StreamReader(streamWrapper);
            using var jsonReader = new JsonTextReader(streamReader);

            // A new Newtonsoft JsonSerializer with default settings reads T directly from the
            // stream.
            var data = new JsonSerializer().Deserialize<T>(jsonReader);
            return new StorageReaderResult<T>()
            {
                Result = data,
                Checksum = streamWrapper.Checksum,
            };
        }

        /// <summary>
        /// Returns the raw stream with no checksum wrapper. The caller owns and must dispose it.
        /// </summary>
        public async Task<Stream> GetBlobStreamAsync(StorageLocation location, CancellationToken cancellationToken)
        {
            return await _client.GetObjectStreamAsync(location, cancellationToken);
        }
    }
}
