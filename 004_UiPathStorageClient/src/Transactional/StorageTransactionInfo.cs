/*
 * Transaction state plus a map from command to error text, both settable only inside the assembly.
 */
using System.Collections.Generic;

namespace UiPath.Storage.Client.Transactional
{
    public class StorageTransactionInfo
    {
        public StorageTransactionState State { get; internal set; }
        public IDictionary<TransactionCommand, string> Errors { get; internal set; }
    }
}
