namespace UiPath.Scheduler.Core.Transactions
{
    /// <summary>
    /// Join, start or skip a transaction.
    /// </summary>
    public enum TransactionOption
    {
        None,
        Required,
        RequiresNew,
        Suppress
    }
}
