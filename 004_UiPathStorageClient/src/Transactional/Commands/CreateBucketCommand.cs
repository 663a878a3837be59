/*
 * Creates a storage bucket as one step of a transaction, using the bucket given to
 * WithStorageBucket and the token set on the base command. Commit and rollback are no-ops, so a
 * created bucket is kept even after the transaction rolls back.
 */
using System.Threading.Tasks;

namespace UiPath.Storage.Client.Transactional.Commands
{
    public class CreateBucketCommand : TransactionCommand
    {
        private const string CreateBucketCommandAsString = "CreateBucket";

        private StorageBucket _storageBucket;

        public CreateBucketCommand(IStorageClient storageClient) : base(storageClient)
        {
            Type = CreateBucketCommandAsString;
        }

        public CreateBucketCommand WithStorageBucket(StorageBucket storageBucket)
        {
            _storageBucket = storageBucket;
            return this;
        }

        public override Task CommitAsync() => Task.CompletedTask;

        public override Task RollbackAsync() => Task.CompletedTask;

        public override Task ExecuteAsync() => StorageClient.CreateBucketAsync(_storageBucket, CancellationToken);

        public override string ToString() => $"{Type} [bucket = {_storageBucket}]";
    }
}
