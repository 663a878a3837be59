/*
 * Builds the transaction commands that TransactionalStorageClient enrolls, each bound to the
 * storage client it will run against; the caller sets the cancellation token on the returned
 * command afterwards.
 */
using System.IO;
using UiPath.Storage.Client.Transactional;

namespace UiPath.Storage.Client
{
    public interface IStorageCommandsFactory
    {
        TransactionCommand GetCreateBucketCommand(IStorageClient storageClient, StorageBucket storageBucket);
        TransactionCommand GetWriteObjectCommand(IStorageClient storageClient, StorageLocation storageLocation, Stream sourceStream);
        TransactionCommand GetCopyObjectCommand(IStorageClient storageClient, StorageLocation oldLocation, StorageLocation newLocation);
        TransactionCommand GetDeleteObjectCommand(IStorageClient storageClient, StorageLocation storageLocation);
    }
}
