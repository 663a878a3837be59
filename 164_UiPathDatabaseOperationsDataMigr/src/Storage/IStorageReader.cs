using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.DatabaseOperations.DataMigration.Storage
{
    /// <summary>
    /// Reads a stored JSON file with the checksum of what was read, or a stored file as a stream.
    /// </summary>
    public interface IStorageReader
    {
        Task<StorageReaderResult<T>> GetBlobDataAsync<T>(StorageLocation location, CancellationToken cancellationToken);

        Task<Stream> GetBlobStreamAsync(StorageLocation location, CancellationToken cancellationToken);
    }

    public interface IStorageReaderFactory
    {
        IStorageReader CreateReader(string type, string connectionString);
    }
}
