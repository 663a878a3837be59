/*
 * Creates unit-of-work objects over a DbProviderFactory. Each one gets a transaction strategy from
 * the supplied factory delegate and either the caller's options or the factory defaults.
 */
using System;
using System.Data.Common;

namespace UiPath.Scheduler.Core.Transactions
{
    public class UnitOfWorkFactory : IUnitOfWorkFactory
    {
        protected readonly DbProviderFactory _dbProviderFactory;
        protected readonly Func<ITransactionStrategy> _transactionStrategyFactory;

        public UnitOfWorkFactory(
            DbProviderFactory dbProviderFactory,
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions defaultOptions = null)
        {
            _dbProviderFactory = dbProviderFactory;
            _transactionStrategyFactory = transactionStrategyFactory;

            DefaultOptions = defaultOptions ?? new UnitOfWorkOptions();
        }

        public UnitOfWorkOptions DefaultOptions { get; }

        /// <summary>
        /// The strategy delegate is invoked on each call, so every unit of work receives whatever
        /// that delegate returns at that moment.
        /// </summary>
        public virtual IUnitOfWork Create(UnitOfWorkOptions options = null)
        {
            return new UnitOfWork(
                _dbProviderFactory,
                _transactionStrategyFactory.Invoke(),
                options ?? DefaultOptions);
        }

        /// <summary>
        /// Starts from DefaultOptions and passes it through Configure with only TransactionOption
        /// set to the given value, then delegates to the main Create.
        /// </summary>
        public IUnitOfWork Create(TransactionOption transactionOption)
        {
            return Create(
                DefaultOptions.Configure(o =>
                {
                    o.TransactionOption = transactionOption;
                }));
        }
    }
}
