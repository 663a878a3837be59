namespace UiPath.Scheduler.Core.Transactions
{
    public interface IRetryableUnitOfWork
    {
        /// <summary>
        /// Says whether a failed commit may be run again.
        /// </summary>
        public bool SafeToRetry { get; set; }
    }
}
