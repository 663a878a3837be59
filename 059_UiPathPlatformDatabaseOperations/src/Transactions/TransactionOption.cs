namespace UiPath.Platform.DatabaseOperations.Core.Transactions
{
    /// <summary>
    /// Join, start or skip a transaction.
    /// </summary>
    public enum TransactionOption
    {
        None,
        Required,
        RequiresNew,
        Suppress,

        /// <summary>
        /// No transaction of its own, as None: the units inside it own theirs. Named for the data
        /// import that runs inside it with foreign keys disabled.
        /// </summary>
        DisabledForeignKeys
    }
}
