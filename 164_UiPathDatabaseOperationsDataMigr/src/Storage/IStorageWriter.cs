using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Storage.Client;

namespace UiPath.DatabaseOperations.DataMigration.Storage
{
    /// <summary>
    /// Writes an export's summary, a batch of rows or a large value to storage and returns the checksum written.
    /// </summary>
    public interface IStorageWriter
    {
        Task<string> WriteToStorageAsync(ExportMetadata exportMetadata, StorageLocation location, CancellationToken cancellationToken);

        Task<string> WriteToStorageAsync(IEnumerable<Dictionary<string, object>> dataBatch, StorageLocation location, CancellationToken cancellationToken);

        Task<string> WriteToStorageAsync(BaseChecksummedStream stream, StorageLocation location, CancellationToken cancellationToken);
    }

    public interface IStorageWriterFactory
    {
        IStorageWriter CreateWriter(string type, string connectionString);
    }
}
