using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client.Transactional;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Additional static methods that enable writing code on <see cref="IStorageClient"/> in an enhanced way.
    /// </summary>
    public static class StorageClientExtensions
    {
        /// <summary>
        /// Creates a transactional client over this client that builds its commands through the
        /// given factory.
        /// </summary>
        public static TransactionalStorageClient CreateTransactional(this IStorageClient storageClient, IStorageCommandsFactory storageCommandsFactory, CancellationToken cancellationToken = default) => new TransactionalStorageClient(storageClient, storageCommandsFactory, cancellationToken);

        /// <summary>
        /// Uses the default factory, which builds the create, write, copy and delete commands.
        /// </summary>
        public static TransactionalStorageClient CreateTransactional(this IStorageClient storageClient, CancellationToken cancellationToken = default) => storageClient.CreateTransactional(new DefaultStorageCommandsFactory(), cancellationToken);

        /// <summary>
        /// Specialized overload of <see cref="IStorageClient.WriteObjectAsync(UiPath.Storage.Client.StorageLocation,System.IO.Stream,System.Threading.CancellationToken)"/> that
        /// creates the bucket on the fly if it does not exist already. This function works best when the stream is seekable, otherwise it will attempt to make one attempt at 
        /// creating the bucket.
        /// </summary>
        /// <param name="storageClient">Storage client.</param>
        /// <param name="location">Write location and bucket information.</param>
        /// <param name="stream">Stream with content to write.</param>
        /// <param name="cancellationToken">Enables cancelling the operation.</param>
        /// <returns>Asynchronous task.</returns>
        public static async Task SafeWriteObjectAsync(this IStorageClient storageClient, StorageLocation location, System.IO.Stream stream, CancellationToken cancellationToken = default)
        {
            // With a seekable stream the write is tried first and the bucket is created only after
            // a BucketNotFound failure, because the stream can be rewound for the second attempt.
            if (stream.CanSeek)
            {
                try
                {
                    await storageClient.WriteObjectAsync(location, stream, cancellationToken);
                }
                catch (StorageException exception) when (exception.Code == StorageExceptionCode.BucketNotFound)
                {
                    // The first attempt may have consumed part of the stream, so it is rewound
                    // before the retry.
                    stream.Position = 0;
                    await storageClient.CreateBucketAsync(location.Bucket, cancellationToken);
                    await storageClient.WriteObjectAsync(location, stream, cancellationToken);
                }
            }
            else
            {
                // A stream that cannot be seeked can be read only once, so the bucket is checked
                // and created before the single write.
                try
                {
                    // Any failure while checking or creating the bucket is swallowed, and the
                    // write below then surfaces the real error.
                    if (!await storageClient.BucketExistsAsync(location.Bucket, cancellationToken))
                    {
                        await storageClient.CreateBucketAsync(location.Bucket, cancellationToken);
                    }
                }
                catch
                {
                }

                await storageClient.WriteObjectAsync(location, stream, cancellationToken);
            }
        }

        /// <summary>
        /// Overload of <see cref="IStorageClient.CopyObjectAsync(UiPath.Storage.Client.StorageLocation,UiPath.Storage.Client.StorageLocation,System.Threading.CancellationToken)"/> that
        /// will create the bucket on the fly if it does not exist.
        /// </summary>
        /// <param name="storageClient">Storage client.</param>
        /// <param name="oldLocation">Source of the copy operation.</param>
        /// <param name="newLocation">Target of the copy operation.</param>
        /// <param name="cancellationToken">Enables cancelling the operation.</param>
        /// <returns>Asynchronous task.</returns>
        public static async Task SafeCopyObjectAsync(this IStorageClient storageClient, StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            try
            {
                // Only BucketNotFound starts the retry; every other failure propagates unchanged.
                await storageClient.CopyObjectAsync(oldLocation, newLocation, cancellationToken);
            }
            catch (StorageException exception) when (exception.Code == StorageExceptionCode.BucketNotFound)
            {
                // The bucket is created for the target location only, so a missing source bucket
                // fails again on the retry.
                await storageClient.CreateBucketAsync(newLocation.Bucket, cancellationToken);
                await storageClient.CopyObjectAsync(oldLocation, newLocation, cancellationToken);
            }
        }
    }
}
