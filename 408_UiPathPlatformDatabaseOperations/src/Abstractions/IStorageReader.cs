/*
 * Reads exported content from a storage location, either as a typed result paired with a checksum
 * or as a plain stream for content read piece by piece.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;

public interface IStorageReader
{
    Task<StorageReaderResult<T>> GetBlobDataAsync<T>(
        StorageLocation location,
        CancellationToken cancellationToken);

    Task<Stream> GetBlobStreamAsync(
        StorageLocation location,
        CancellationToken cancellationToken);
}
