/*
 * Outcome of a transaction: committed, or rolled back with or without errors.
 */
namespace UiPath.Storage.Client.Transactional
{
    public enum StorageTransactionState
    {
        Committed,

        RollbackedSuccess,

        RollbackedError
    }
}
