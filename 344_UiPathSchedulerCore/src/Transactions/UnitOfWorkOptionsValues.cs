/*
 * Provides two preset unit-of-work options that differ only in their transaction option. Each
 * getter returns the same instance on every access.
 */
namespace UiPath.Scheduler.Core.Transactions;

public static class UnitOfWorkOptionsValues
{
    public static UnitOfWorkOptions None { get; } = new()
    {
        TransactionOption = TransactionOption.None,
        RetryOption = RetryOption.Safe
    };
    
    public static UnitOfWorkOptions Required { get; } = new()
    {
        TransactionOption = TransactionOption.Required,
        RetryOption = RetryOption.Safe
    };
}
