/*
 * Creates AppUnitOfWork instances that share the TestManagementHub connection string from
 * configuration and the context properties provider. Each instance gets its own transaction
 * strategy from the factory.
 */
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.Common.UnitOfWork;

public class AppUnitOfWorkProvider : EFUnitOfWorkProvider
{
    private readonly string _connectionString;
    private readonly IContextPropertiesProvider _contextPropertiesProvider;

    public AppUnitOfWorkProvider(
        IOptions<DatabaseConfiguration> databaseConfiguration,
        IContextPropertiesProvider contextPropertiesProvider,
        Func<ITransactionStrategy> transactionStrategyFactory,
        UnitOfWorkOptions defaultOptions = null
        ) : base(transactionStrategyFactory, defaultOptions)
    {
        // A missing link anywhere in the configuration chain gives a null connection string
        // instead of an exception at this point.
        _connectionString = databaseConfiguration?.Value?.ConnectionStrings?.TestManagementHub;
        _contextPropertiesProvider = contextPropertiesProvider;
    }

    /// <summary>
    /// A null options argument falls back to DefaultOptions, and the strategy factory is called
    /// once per unit created.
    /// </summary>
    public override IUnitOfWork Create(IUnitOfWorkOptions options = null)
        => new AppUnitOfWork(_connectionString, _contextPropertiesProvider, _transactionStrategyFactory(), options ?? DefaultOptions);
}
