/*
 * Writes export output to a storage location in one of three shapes: the export metadata, a batch
 * of rows given as column-name-to-value dictionaries, or a raw data stream. Each overload returns
 * a string once the write completes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;
using UiPath.Storage.Client;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;

public interface IStorageWriter
{
    Task<string> WriteToStorageAsync(ExportMetadata exportMetadata, StorageLocation location, CancellationToken cancellationToken);

    Task<string> WriteToStorageAsync(IEnumerable<Dictionary<string, object>> dataBatch, StorageLocation location, CancellationToken cancellationToken);

    Task<string> WriteToStorageAsync(RawDataStream stream, StorageLocation location, CancellationToken cancellationToken);
}
