/*
 * Default command factory used by the CreateTransactional overload that takes no factory. Each
 * method creates a new command bound to the given client, configures it through fluent With calls,
 * and returns it as a TransactionCommand.
 */
using System.IO;
using UiPath.Storage.Client.Transactional.Commands;

namespace UiPath.Storage.Client.Transactional
{
    /// <summary>
    /// Internal, so code outside the assembly reaches it only through that CreateTransactional
    /// overload.
    /// </summary>
    internal class DefaultStorageCommandsFactory : IStorageCommandsFactory
    {
        public TransactionCommand GetCreateBucketCommand(IStorageClient storageClient, StorageBucket storageBucket)
            => new CreateBucketCommand(storageClient)
               .WithStorageBucket(storageBucket);

        public TransactionCommand GetWriteObjectCommand(IStorageClient storageClient, StorageLocation storageLocation, Stream sourceStream)
            => new WriteObjectCommand(storageClient)
               .WithStorageLocation(storageLocation)
               .WithSourceStream(sourceStream);

        /// <summary>
        /// Both locations are handed to the command as given, with no rewiring or validation here.
        /// </summary>
        public TransactionCommand GetCopyObjectCommand(IStorageClient storageClient, StorageLocation oldLocation, StorageLocation newLocation)
            => new CopyObjectCommand(storageClient)
               .WithOldLocation(oldLocation)
               .WithNewLocation(newLocation);

        public TransactionCommand GetDeleteObjectCommand(IStorageClient storageClient, StorageLocation storageLocation)
            => new DeleteObjectCommand(storageClient)
               .WithStorageLocation(storageLocation);
    }
}
