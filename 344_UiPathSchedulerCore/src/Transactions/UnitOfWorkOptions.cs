using System.Transactions;

namespace UiPath.Scheduler.Core.Transactions;

public class UnitOfWorkOptions : IUnitOfWorkOptions, ICloneable
{
    /// <summary>
    /// Used as a template by Configure, so the shared presets are never changed.
    /// </summary>
    public object Clone() => new UnitOfWorkOptions
    {
        TransactionOption = TransactionOption,
        RetryOption = RetryOption,
        IsolationLevel = IsolationLevel
    };

    public TransactionOption TransactionOption { get; set; } = TransactionOption.Required;
    public RetryOption RetryOption { get; set; } = RetryOption.Safe;
    public IsolationLevel IsolationLevel { get; set; } = IsolationLevel.ReadCommitted;
}
