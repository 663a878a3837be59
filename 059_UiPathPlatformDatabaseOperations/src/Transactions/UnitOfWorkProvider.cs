/*
 * Each unit of work this provider creates gets the provider's DbProviderFactory, a fresh
 * transaction strategy from the factory delegate, and either the options passed in or the
 * provider's defaults.
 */
using System;
using System.Data.Common;
namespace UiPath.Platform.DatabaseOperations.Core.Transactions
{
    public class UnitOfWorkProvider : IUnitOfWorkProvider
    {
        protected readonly DbProviderFactory _dbProviderFactory;
        protected readonly Func<ITransactionStrategy> _transactionStrategyFactory;
        public UnitOfWorkProvider(DbProviderFactory dbProviderFactory, 
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions? defaultOptions = default)
            : this(transactionStrategyFactory, defaultOptions)
        {
            _dbProviderFactory = dbProviderFactory;
        }

        /// <summary>
        /// This constructor does not assign _dbProviderFactory, so the field stays null for
        /// subclasses that call only this constructor.
        /// </summary>
        protected UnitOfWorkProvider(
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions? defaultOptions = default)
        {
            _transactionStrategyFactory = transactionStrategyFactory;
            // Without explicit defaults, a clone of the shared Required preset is used, so this
            // provider holds its own instance.
            DefaultOptions = defaultOptions ?? UnitOfWorkOptionsValues.Required.Clone() as UnitOfWorkOptions;
        }

        public UnitOfWorkOptions DefaultOptions { get; }

        public virtual IUnitOfWork Current => UnitOfWork.CurrentUow;

        public virtual IUnitOfWork Create(IUnitOfWorkOptions? options = default)
        {
            return new UnitOfWork(
                _dbProviderFactory,
                _transactionStrategyFactory(),
                options ?? DefaultOptions,
                null);
        }

        /// <summary>
        /// This overload calls the virtual Create, so a subclass override of Create also handles
        /// it.
        /// </summary>
        public IUnitOfWork Create(TransactionOption transactionOption) 
            => Create(DefaultOptions.Configure(o => o.TransactionOption = transactionOption));
    }
}
