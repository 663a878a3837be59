/*
 * A flag on a unit of work that marks whether retrying it is safe.
 */
namespace UiPath.Platform.DatabaseOperations.Core.Transactions
{
    public interface IRetryableUnitOfWork
    {
        public bool SafeToRetry { get; set; }
    }
}
