/*
 * Creates units of work from a DbProviderFactory, a strategy from the transaction strategy
 * factory, and options that fall back to DefaultOptions. Current reads the ambient unit of work
 * from UnitOfWork.CurrentUow.
 */
using System;
using System.Data.Common;

namespace UiPath.Scheduler.Core.Transactions
{
    public class UnitOfWorkProvider : IUnitOfWorkProvider
    {
        protected readonly DbProviderFactory _dbProviderFactory;
        protected readonly Func<ITransactionStrategy> _transactionStrategyFactory;

        public UnitOfWorkProvider(
            DbProviderFactory dbProviderFactory,
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions defaultOptions = null)
            :this(transactionStrategyFactory, defaultOptions)
        {
            _dbProviderFactory = dbProviderFactory;
        }

        /// <summary>
        /// For subclasses that supply no DbProviderFactory; the field then stays null and the base
        /// Create passes null on.
        /// </summary>
        protected UnitOfWorkProvider(
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions defaultOptions = null)
        {
            _transactionStrategyFactory = transactionStrategyFactory;

            // With no options given, defaults come from the Required preset's Clone.
            DefaultOptions = defaultOptions ?? UnitOfWorkOptionsValues.Required.Clone() as UnitOfWorkOptions;
        }

        public UnitOfWorkOptions DefaultOptions { get; }

        public virtual IUnitOfWork Current
        {
            get { return UnitOfWork.CurrentUow; }
        }

        public virtual IUnitOfWork Create(IUnitOfWorkOptions options = null)
        {
            // Calls the strategy factory once per unit of work created; the last argument is
            // passed as null.
            return new UnitOfWork(_dbProviderFactory, _transactionStrategyFactory(), options ?? DefaultOptions, null);
        }

        /// <summary>
        /// Builds options from DefaultOptions with only TransactionOption set, then goes through
        /// the virtual overload, so subclass overrides of Create apply here too.
        /// </summary>
        public IUnitOfWork Create(TransactionOption transactionOption)
        {
            return Create(DefaultOptions.Configure(o =>
            {
                o.TransactionOption = transactionOption;
            }));
        }
    }
}
