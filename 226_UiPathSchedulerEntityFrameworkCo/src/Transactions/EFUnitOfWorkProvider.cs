/*
 * Creates EFUnitOfWork instances. Every unit shares this provider's config, default options and
 * context factory, and gets a transaction strategy from the factory delegate. Current returns
 * UnitOfWork.CurrentUow.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore.Transactions;

/// <summary>
/// EF favor of <see cref="IUnitOfWorkProvider"/> implementation
/// </summary>
public class EFUnitOfWorkProvider : IUnitOfWorkProvider
{
    /// <summary>
    /// Called on each Create; whether units share a strategy instance depends on what the delegate
    /// returns.
    /// </summary>
    protected readonly Func<ITransactionStrategy> _transactionStrategyFactory;
    protected readonly IDbContextFactory _dbContextFactory;
    public EFUnitOfWorkProvider(Func<ITransactionStrategy> transactionStrategyFactory,
        UnitOfWorkOptions? defaultOptions = null,
        IDbContextFactory? dbContextFactory = null,
        EFUnitOfWorkConfig? config = null)
    {
        _transactionStrategyFactory = transactionStrategyFactory;
        DefaultOptions = defaultOptions ?? new UnitOfWorkOptions();
        // Left null when not given; the unit of work then uses DefaultDbContextFactory.
        _dbContextFactory = dbContextFactory;
        // Without a config, TransactionAttachOnDbContextEnabled is false, so units never attach a
        // new transaction to a reused outer context.
        Config = config ?? new EFUnitOfWorkConfig();
    }

    public EFUnitOfWorkConfig Config { get; }
    public UnitOfWorkOptions DefaultOptions { get; }
    public virtual IUnitOfWork? Current => UnitOfWork.CurrentUow;

    public virtual IUnitOfWork Create(IUnitOfWorkOptions? options = null)
    {
        return new EFUnitOfWork(_transactionStrategyFactory(), options ?? DefaultOptions, _dbContextFactory, Config);
    }

    public IUnitOfWork Create(TransactionOption transactionOption)
    {
        // Builds options from DefaultOptions with the given TransactionOption and passes them to
        // the other Create.
        return Create(DefaultOptions.Configure(o => o.TransactionOption = transactionOption));
    }
}
