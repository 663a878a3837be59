/*
 * Bundles services that service classes share: the operation context, service bus, mapper, logger,
 * unit-of-work provider and project status. It also creates a transactional unit of work over a
 * given DbContext provider.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public interface IServiceUtilities
{
    IOperationContextAccessor OperationContextAccessor { get; }

    ISimpleServiceBus ServiceBus { get; }

    IMapper Mapper { get; }

    ILogger Logger { get; }

    IUnitOfWorkProvider UnitOfWorkProvider { get; }

    IProjectStatusProvider ProjectStatusProvider { get; }

    IUnitOfWork CreateTransactionUow<TDbContext>(IDbContextProvider<TDbContext> serviceDbContextProvider)
        where TDbContext : DbContext;
}

public interface IServiceUtilities<TService> : IServiceUtilities
    where TService : class
{
    /// <summary>
    /// Hides the base Logger with a logger typed to the service, so each service logs under its own
    /// category.
    /// </summary>
    new ILogger<TService> Logger { get; }
}

public interface IDbContextProvider<out TContext>
    where TContext : DbContext
{
    TContext GetDbContext();
}
