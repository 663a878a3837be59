/*
 * Creates an EFUnitOfWork for each Create call, with a fresh strategy from the factory. It passes
 * the given options or DefaultOptions, and shares one context factory and one config across all
 * the units it creates.
 */
using System;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public class EFUnitOfWorkProvider : UnitOfWorkProvider
    {
        protected readonly IDbContextFactory _dbContextFactory;

        public EFUnitOfWorkProvider(
            Func<ITransactionStrategy> transactionStrategyFactory,
            UnitOfWorkOptions defaultOptions = null,
            IDbContextFactory dbContextFactory = null,
            EFUnitOfWorkConfig config = null) : base(transactionStrategyFactory, defaultOptions)
        {
            // May stay null, in which case each EFUnitOfWork falls back to
            // DefaultDbContextFactory.
            _dbContextFactory = dbContextFactory;
            Config = config ?? new EFUnitOfWorkConfig();
        }

        public EFUnitOfWorkConfig Config { get; }


        public override IUnitOfWork Create(IUnitOfWorkOptions options = null)
        {
            return new EFUnitOfWork(_transactionStrategyFactory(), options ?? DefaultOptions, _dbContextFactory, Config);
        }
    }
}
