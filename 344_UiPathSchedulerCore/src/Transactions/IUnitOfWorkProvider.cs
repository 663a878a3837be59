namespace UiPath.Scheduler.Core.Transactions
{
    public interface IUnitOfWorkProvider
    {
        IUnitOfWork? Current { get; }

        /// <summary>
        /// Without options, the provider's defaults are used.
        /// </summary>
        IUnitOfWork Create(IUnitOfWorkOptions? options = default);

        IUnitOfWork Create(TransactionOption transactionOption);

        /// <summary>
        /// A unit of work outside any ambient transaction, or one with the default options.
        /// </summary>
        IUnitOfWork Create(bool forceNoTransaction) => forceNoTransaction ? Create(TransactionOption.Suppress) : Create();

        /// <summary>
        /// A unit of work that requires a transaction. Background work uses the same units as any
        /// other, so the flag changes nothing here.
        /// </summary>
        IUnitOfWork BeginTransaction(bool useBackgroundContext = false) => Create(TransactionOption.Required);

        /// <summary>
        /// A unit of work with the provider's defaults, for callers that await its start.
        /// </summary>
        Task<IUnitOfWork> BeginUnitOfWorkAsync() => Task.FromResult(Create());

        /// <summary>
        /// Runs the action inside a unit of work with a required transaction, committed when the
        /// action ends without throwing.
        /// </summary>
        async Task ExecuteInTransactionAsync(Func<CancellationToken, Task> action, CancellationToken ct = default)
        {
            using var unitOfWork = Create(TransactionOption.Required);
            await action(ct);
            await unitOfWork.CompleteAsync(ct);
        }
    }
}
