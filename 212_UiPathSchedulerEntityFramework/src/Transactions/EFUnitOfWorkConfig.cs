/*
 * Holds the attach switch that EFUnitOfWork reads. Passing true throws InvalidOperationException,
 * so every instance has TransactionAttachOnDbContextEnabled set to false.
 */
using System;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public class EFUnitOfWorkConfig
    {
        public EFUnitOfWorkConfig(bool transactionAttachOnDbContextEnabled = false)
        {
            if (transactionAttachOnDbContextEnabled)
                throw new InvalidOperationException($"Legacy {nameof(EFUnitOfWork)} does not support transaction attach on an existing DbContext");

            TransactionAttachOnDbContextEnabled = transactionAttachOnDbContextEnabled;
        }

        public bool TransactionAttachOnDbContextEnabled { get; }
    }
}
