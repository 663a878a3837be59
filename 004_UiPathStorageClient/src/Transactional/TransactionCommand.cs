/*
 * Base for transaction steps. Subclasses supply execute, commit and rollback, while the base holds
 * the storage client, an identifying type string and a cancellation token that is set fluently.
 * ExecuteImplAsync, which the transaction context calls, runs ExecuteAsync and raises OnCompleted
 * only if that finished without throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Storage.Client.Transactional
{
    public abstract class TransactionCommand
    {
        public event EventHandler OnCompleted;

        /// <summary>
        /// Type for identification purposes
        /// </summary>
        public string Type { get; internal set; }

        protected IStorageClient StorageClient { get; }

        protected CancellationToken CancellationToken { get; private set; }

        protected TransactionCommand(IStorageClient storageClient)
        {
            StorageClient = storageClient;
        }

        /// <summary>
        /// Returns the base type, so call it after the subclass's own With methods in a fluent
        /// chain.
        /// </summary>
        public TransactionCommand WithCancellationToken(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            return this;
        }

        public abstract Task RollbackAsync();
        public abstract Task CommitAsync();
        public abstract Task ExecuteAsync();

        internal async Task ExecuteImplAsync()
        {
            await ExecuteAsync().ConfigureAwait(false);
            OnCompleted?.Invoke(this, new EventArgs());
        }
    }
}
