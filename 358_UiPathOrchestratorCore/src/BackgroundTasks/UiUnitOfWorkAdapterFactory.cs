/*
 * Bridges the scheduler's unit-of-work factory interface to Abp's unit-of-work manager. Each
 * Create returns a new UiUnitOfWorkAdapter over the shared manager.
 */
using UiPath.Scheduler.Core.Transactions; 

namespace UiPath.Orchestrator.Core.BackgroundTasks
{
    public class UiUnitOfWorkAdapterFactory : IUnitOfWorkFactory
    {
        private readonly Abp.Domain.Uow.IUnitOfWorkManager _unitOfWorkManager;

        public UnitOfWorkOptions DefaultOptions { get; }

        public UiUnitOfWorkAdapterFactory(Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager, Abp.Domain.Uow.IUnitOfWorkDefaultOptions defaultUowOptions)
        {
            _unitOfWorkManager = unitOfWorkManager;
            DefaultOptions = new UnitOfWorkOptions();

            // Only the isolation level is copied from Abp's defaults, and only when one is set.
            // Otherwise the scheduler's own default level stays.
            if (defaultUowOptions.IsolationLevel.HasValue)
                DefaultOptions.IsolationLevel = defaultUowOptions.IsolationLevel.Value;
        }

        public IUnitOfWork Create(UnitOfWorkOptions options = null)
        {
            // A null argument falls back to DefaultOptions.
            return new UiUnitOfWorkAdapter(_unitOfWorkManager, options ?? DefaultOptions);
        }

        public IUnitOfWork Create(TransactionOption transactionOption)
        {
            // Keeps the default options and changes only the transaction option to the one
            // requested.
            return Create(
                DefaultOptions.Configure(o =>
                {
                    o.TransactionOption = transactionOption;
                }));
        }
    }
}
