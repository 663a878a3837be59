namespace UiPath.Scheduler.Core.Transactions
{
    // Summary:
    //      Options for controlling whether unit of work is retrying after commit/flush errors
    // Remarks:
    //      Only valid with `IRetryableUnitOfWork`
    public enum RetryOption
    {
        None,
        Safe,
        /// <summary>
        /// Retries after commit errors.
        /// </summary>
        Always
    }
}
