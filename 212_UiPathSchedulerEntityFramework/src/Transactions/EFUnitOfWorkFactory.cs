/*
 * Builds EF units of work, each from a new call to the supplied strategy delegate and either the
 * given options or stored defaults.
 */
using System;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public class EFUnitOfWorkFactory : IUnitOfWorkFactory
    {
        protected readonly Func<ITransactionStrategy> _transactionStrategyFactory;

        public EFUnitOfWorkFactory(
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions? defaultOptions = null)
        {
            _transactionStrategyFactory = transactionStrategyFactory;
            // A null argument yields fresh options, so DefaultOptions is never null.
            DefaultOptions = defaultOptions ?? new();
        }

        public UnitOfWorkOptions DefaultOptions { get; }

        public virtual IUnitOfWork Create(UnitOfWorkOptions? options = null)
        {
            // The delegate is invoked once per Create call.
            return new EFUnitOfWork(
                _transactionStrategyFactory.Invoke(),
                options ?? DefaultOptions);
        }

        public IUnitOfWork Create(TransactionOption transactionOption)
        {
            // Routes through the virtual overload, so subclass overrides also apply here.
            return Create(DefaultOptions.Configure(o => o.TransactionOption = transactionOption));
        }
    }
}
