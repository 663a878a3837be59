using System.Collections.Generic;
using UiPath.Storage.Client.Transactional;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Outcome of a transaction, passed with its completion event.
    /// </summary>
    public class StorageTransactionInfo
    {
        public StorageTransactionState State { get; internal set; }

        /// <summary>
        /// Errors thrown by the <see cref="TransactionCommand"/>,
        /// when the transaction is commited or rollbacked.
        /// </summary>
        public Dictionary<TransactionCommand, string> Errors { get; internal set; }
    }
}
