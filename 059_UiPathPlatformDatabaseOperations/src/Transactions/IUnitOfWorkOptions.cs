/*
 * Options for a unit of work: its transaction mode, retry mode and System.Transactions isolation
 * level, cloneable into per-use copies.
 */
using System;
using System.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions
{
    public interface IUnitOfWorkOptions : ICloneable
    {
        TransactionOption TransactionOption { get; }
        RetryOption RetryOption { get; }
        IsolationLevel IsolationLevel { get; }
    }
}
