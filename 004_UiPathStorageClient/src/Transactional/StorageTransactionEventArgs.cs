/*
 * Event payload carrying a StorageTransactionInfo that is settable only inside the assembly.
 */
using System;

namespace UiPath.Storage.Client.Transactional
{
    public class StorageTransactionEventArgs : EventArgs
    {
        public StorageTransactionInfo StorageTransactionInfo { get; internal set; }
    }
}
