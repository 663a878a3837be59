/*
 * Reads and writes JSON blobs through a storage client and reports a checksum for each. Writes
 * hand the client a checksummed stream and return its checksum once the write completes. That
 * stream either serializes export metadata or a batch of rows, or is passed in ready-made. Reads
 * either deserialize a blob through a checksumming wrapper or hand back the raw stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Storage.Client;

namespace UiPath.DatabaseOperations.DataMigration.Storage
{
    public class JsonStorageHandler
        : IStorageWriter,
            IStorageReader
    {
        private readonly IStorageClient _client;

        public JsonStorageHandler(IStorageClient client)
        {
            _client = client;
        }

        public async Task<string> WriteToStorageAsync(ExportMetadata exportMetadata, StorageLocation location, CancellationToken cancellationToken)
        {
            var serializer = new MetadataSerializer(exportMetadata);
            using var stream = new JsonStream(serializer);
            // The checksum is read only after WriteObjectAsync has finished with the stream, and
            // the stream is disposed when the method exits.
            await _client.WriteObjectAsync(location, stream, cancellationToken);
            return stream.Checksum;
        }

        public async Task<string> WriteToStorageAsync(IEnumerable<Dictionary<string, object>> dataBatch, StorageLocation location, CancellationToken cancellationToken)
        {
            var serializer = new TableDataSerializer(dataBatch);
            using var stream = new JsonStream(serializer);
            await _client.WriteObjectAsync(location, stream, cancellationToken);
            return stream.Checksum;
        }

        public async Task<string> WriteToStorageAsync(BaseChecksummedStream stream, StorageLocation location, CancellationToken cancellationToken)
        {
            // The caller builds this stream and it is not disposed here; only null is rejected.
            if (stream == null)
            {
                throw new System.ArgumentNullException(nameof(stream));
            }
            await _client.WriteObjectAsync(location, stream, cancellationToken);
            return stream.Checksum;
        }

        /// <summary>
        /// Deserializes straight from the checksumming wrapper and reads it to the end, so the
        /// checksum covers every byte of the blob.
        /// </summary>
        public async Task<StorageReaderResult<T>> GetBlobDataAsync<T>(StorageLocation location, CancellationToken cancellationToken)
        {
            using var stream = await _client.GetObjectStreamAsync(location, cancellationToken);
            using var checksumStream = new ChecksummedStream(stream);
            // Text is decoded with the project's default encoding. The readers are disposed before
            // the checksum wrapper and the source stream, in reverse order of declaration.
            using var reader = new StreamReader(checksumStream, DefaultValues.Encoding);
            using var jsonTextReader = new JsonTextReader(reader);
            var serializer = new JsonSerializer();
            var result = serializer.Deserialize<T>(jsonTextReader);
            await reader.ReadToEndAsync();
            return new StorageReaderResult<T>
            {
                Result = result,
                Checksum = checksumStream.Checksum
            };
        }

        public async Task<Stream> GetBlobStreamAsync(StorageLocation location, CancellationToken cancellationToken)
        {
            // No checksum is computed here. The returned stream comes straight from the client and
            // is not disposed here, so disposing it is left to the caller.
            return await _client.GetObjectStreamAsync(location, cancellationToken);
        }
    }

    /// <summary>
    /// Pairs a deserialized value with the checksum of the bytes it was read from.
    /// </summary>
    public class StorageReaderResult<T>
    {
        public T Result { get; set; }
        public string Checksum { get; set; }
    }
}
