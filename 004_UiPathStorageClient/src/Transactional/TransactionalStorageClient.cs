/*
 * Applies bucket and object changes as a transaction on top of an IStorageClient. Each call checks
 * its arguments, gets a command from the factory, gives it this client's cancellation token and
 * enrolls it in a private TransactionContext, which runs it at once. CommitAsync finalizes every
 * enrolled command. Disposing without committing rolls them back. OnTransactionCompleted relays
 * the outcome in both cases, with its state and per-command errors.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client.Transactional.Commands;

namespace UiPath.Storage.Client.Transactional
{
    public sealed class TransactionalStorageClient : IDisposable
    {
        public event EventHandler<StorageTransactionEventArgs> OnTransactionCompleted;

        private readonly TransactionContext _transactionContext = new TransactionContext();

        /// <summary>
        /// The token given here is applied to every command this client creates.
        /// </summary>
        internal TransactionalStorageClient(
            IStorageClient storageClient,
            IStorageCommandsFactory storageCommandsFactory,
            CancellationToken cancellationToken)
        {
            StorageClient = storageClient ?? throw new ArgumentNullException(nameof(storageClient));
            StorageCommandsFactory =
                storageCommandsFactory ?? throw new ArgumentNullException(nameof(storageCommandsFactory));
            CancellationToken = cancellationToken;

            // Both context events feed the single public event, so subscribers tell a commit from
            // a rollback by the State in the event arguments.
            _transactionContext.OnCommitted += (source, eventArgs) =>
            {
                OnTransactionCompleted?.Invoke(source, eventArgs);
            };
            _transactionContext.OnFailed += (source, eventArgs) =>
            {
                OnTransactionCompleted?.Invoke(source, eventArgs);
            };
        }

        private IStorageCommandsFactory StorageCommandsFactory { get; set; }
        private IStorageClient StorageClient { get; set; }
        private CancellationToken CancellationToken { get; set; }

        public async Task CreateBucketAsync(StorageBucket storageBucket)
        {
            storageBucket = storageBucket ?? throw new ArgumentNullException(nameof(storageBucket));

            if (string.IsNullOrEmpty(storageBucket.Name))
                throw new ArgumentException(nameof(storageBucket.Name));

            // If the bucket already exists, the method returns early without enrolling a command,
            // so nothing is added to commit or roll back.
            if (await StorageClient.BucketExistsAsync(storageBucket, CancellationToken).ConfigureAwait(false))
                return;

            var command =
                StorageCommandsFactory.GetCreateBucketCommand(StorageClient, storageBucket);

            await ExecuteCommandAsync(command.WithCancellationToken(CancellationToken)).ConfigureAwait(false);
        }

        public Task WriteObjectAsync(StorageLocation storageLocation, Stream sourceStream)
        {
            storageLocation = storageLocation ?? throw new ArgumentNullException(nameof(storageLocation));
            sourceStream = sourceStream ?? throw new ArgumentNullException(nameof(sourceStream));

            // The stream is read while the command runs, so it must stay readable until the
            // returned task completes.
            var command = StorageCommandsFactory.GetWriteObjectCommand(StorageClient, storageLocation, sourceStream);

            return ExecuteCommandAsync(command.WithCancellationToken(CancellationToken));
        }

        public Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation)
        {
            oldLocation = oldLocation ?? throw new ArgumentNullException(nameof(oldLocation));
            newLocation = newLocation ?? throw new ArgumentNullException(nameof(newLocation));

            var command = StorageCommandsFactory.GetCopyObjectCommand(StorageClient, oldLocation, newLocation);

            return ExecuteCommandAsync(command.WithCancellationToken(CancellationToken));
        }

        public Task DeleteObjectAsync(StorageLocation storageLocation)
        {
            storageLocation = storageLocation ?? throw new ArgumentNullException(nameof(storageLocation));

            var command =
                StorageCommandsFactory.GetDeleteObjectCommand(StorageClient, storageLocation);

            return ExecuteCommandAsync(command.WithCancellationToken(CancellationToken));
        }

        /// <summary>
        /// After a commit the context's command lists are empty, so a later Dispose rolls nothing
        /// back.
        /// </summary>
        public Task CommitAsync() => _transactionContext.CommitAsync();

        public void Dispose()
        {
            // Rolls back any command enrolled since the last commit and blocks until that is done;
            // in that case OnTransactionCompleted is raised from inside this call.
            _transactionContext.Dispose();
            _transactionContext.OnCommitted -= (source, eventArgs) =>
            {
                OnTransactionCompleted?.Invoke(source, eventArgs);
            };
            _transactionContext.OnFailed -= (source, eventArgs) =>
            {
                OnTransactionCompleted?.Invoke(source, eventArgs);
            };
        }

        /// <summary>
        /// Enrolling runs the command immediately; if the command throws, the exception reaches the
        /// caller and the command is not recorded.
        /// </summary>
        private Task ExecuteCommandAsync(TransactionCommand command)
        {
            return _transactionContext.EnrollCommandAsync(command);
        }
    }
}
