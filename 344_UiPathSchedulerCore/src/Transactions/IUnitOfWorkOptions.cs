using System;
using System.Transactions;

namespace UiPath.Scheduler.Core.Transactions
{
    public interface IUnitOfWorkOptions : ICloneable
    {
        /// <summary>
        /// Decides whether to join, start or skip a transaction.
        /// </summary>
        TransactionOption TransactionOption { get; }
        RetryOption RetryOption { get; }
        IsolationLevel IsolationLevel { get; }
    }
}
