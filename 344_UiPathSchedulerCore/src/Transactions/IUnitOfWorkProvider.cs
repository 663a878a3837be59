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
    }
}
