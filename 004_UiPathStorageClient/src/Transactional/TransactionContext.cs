/*
 * Runs transaction commands as soon as they are enrolled and records each one that succeeded
 * twice: on a stack for undo and on a queue for commit. CommitAsync commits them in enrollment
 * order. Dispose rolls back any commands still held, in reverse order. Both report the outcome
 * through events, including each failing command's exception message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace UiPath.Storage.Client.Transactional
{
    internal sealed class TransactionContext
    {
        public event EventHandler<StorageTransactionEventArgs> OnFailed;
        public event EventHandler<StorageTransactionEventArgs> OnCommitted;

        private ConcurrentStack<TransactionCommand> _undoCommands;
        private ConcurrentQueue<TransactionCommand> _commitCommands;

        internal TransactionContext()
        {
            ResetCommands();
        }

        /// <summary>
        /// A command that throws while executing passes the exception to the caller and is never
        /// pushed or queued, so it is neither committed nor rolled back.
        /// </summary>
        public async Task EnrollCommandAsync(TransactionCommand command)
        {
            await command.ExecuteImplAsync().ConfigureAwait(false);
            _undoCommands.Push(command);
            _commitCommands.Enqueue(command);
        }

        /// <summary>
        /// Commit all the transactional commands by finalizing their result.
        /// </summary>
        public async Task CommitAsync()
        {
            // We need to remove the commands from the queue one by one and commit all of them.
            var errorCommands = new Dictionary<TransactionCommand, string>();
            // Every queued command is attempted even if an earlier commit threw; failures are
            // collected by message, and the state stays Committed.
            while (_commitCommands.TryDequeue(out var command))
            {
                try
                {
                    await command.CommitAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    errorCommands.Add(command, e.Message);
                }
            }

            // Fresh, empty collections mean a later Dispose finds nothing to undo, so committed
            // work is not rolled back.
            ResetCommands();
            var info = new StorageTransactionInfo
            {
                State = StorageTransactionState.Committed,
                Errors = errorCommands,
            };

            OnCommitted?.Invoke(this, new StorageTransactionEventArgs { StorageTransactionInfo = info });
        }

        public void Dispose()
        {
            // If there are pending transaction commands that have failed, then make sure that we rollback the
            // changes by executing the UndoActions.
            if (_undoCommands.Count > 0)
            {
                // Runs the async undo on its own context and blocks the caller until every
                // rollback has been tried.
                AsyncContext.Run(UndoAsync);
            }
        }

        /// <summary>
        /// Rollbacks all the successfully completed transactional commands.
        /// </summary>
        private async Task UndoAsync()
        {
            var errorCommands = new Dictionary<TransactionCommand, string>();
            // Popping undoes the latest step first, so later steps are reversed before the earlier
            // ones they were built on.
            while (_undoCommands.TryPop(out var entry))
            {
                try
                {
                    await entry.RollbackAsync().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    errorCommands.Add(entry, e.Message);
                }
            }

            // Any failed rollback makes the state RollbackedError; for example, two failures out
            // of three commands give RollbackedError with two error entries.
            var state = errorCommands.Count == 0
                ? StorageTransactionState.RollbackedSuccess
                : StorageTransactionState.RollbackedError;

            var info = new StorageTransactionInfo
            {
                State = state,
                Errors = errorCommands,
            };

            OnFailed?.Invoke(this, new StorageTransactionEventArgs { StorageTransactionInfo = info });
        }

        private void ResetCommands()
        {
            _undoCommands = new ConcurrentStack<TransactionCommand>();
            _commitCommands = new ConcurrentQueue<TransactionCommand>();
        }
    }
}
