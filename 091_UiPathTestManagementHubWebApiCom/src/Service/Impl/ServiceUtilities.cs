using System;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Impl;

/// <summary>
/// Bundles the per-service dependencies. TService decides whether operations run in a transactional
/// unit of work.
/// </summary>
public class ServiceUtilities<TService> : IServiceUtilities<TService>, IServiceUtilities
    where TService : class
{
    /// <summary>
    /// Connects to the database in a transaction uow or not depending on the <see cref="UnitOfWorkAttribute"/> on the service.
    /// Cached for performance after the first time it's called.
    /// </summary>
    private static bool? _useUnitOfWork;

    public ServiceUtilities(
        IOperationContextAccessor operationContextAccessor,
        ISimpleServiceBus serviceBus,
        IMapper mapper,
        ILogger<TService> logger,
        IUnitOfWorkProvider unitOfWorkProvider,
        IProjectStatusProvider projectStatusProvider)
    {
        OperationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        ServiceBus = serviceBus ?? throw new ArgumentNullException(nameof(serviceBus));
        Mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        UnitOfWorkProvider = unitOfWorkProvider ?? throw new ArgumentNullException(nameof(unitOfWorkProvider));
        ProjectStatusProvider = projectStatusProvider ?? throw new ArgumentNullException(nameof(projectStatusProvider));
    }

    public IOperationContextAccessor OperationContextAccessor { get; }

    public ISimpleServiceBus ServiceBus { get; }

    public IMapper Mapper { get; }

    public ILogger<TService> Logger { get; }

    ILogger IServiceUtilities.Logger => Logger;

    public IUnitOfWorkProvider UnitOfWorkProvider { get; }

    public IProjectStatusProvider ProjectStatusProvider { get; }

    public IUnitOfWork CreateTransactionUow<TDbContext>(IDbContextProvider<TDbContext> serviceDbContextProvider)
        where TDbContext : Microsoft.EntityFrameworkCore.DbContext
    {
        // The static field is per closed generic type, so each TService reads its attribute only
        // once. Concurrent first calls just compute the same value twice.
        if (_useUnitOfWork == null)
        {
            _useUnitOfWork = typeof(TService)
                .GetCustomAttributes(typeof(UnitOfWorkAttribute), true)
                .Any(attr => attr is UnitOfWorkAttribute { Enabled: true });
        }

        // An enabled attribute requires a new or existing transaction. Without it, a unit of work
        // already in progress is still joined through None, which inherits the outer option.
        if (_useUnitOfWork == true || UnitOfWorkProvider.Current != null)
        {
            return UnitOfWorkProvider.Create(_useUnitOfWork == true
                ? TransactionOption.Required
                : TransactionOption.None);
        }

        // With no attribute and no current unit of work, the plain context is wrapped so callers
        // can use the same IUnitOfWork shape.
        return new NoOpUnitOfWork(serviceDbContextProvider.GetDbContext());
    }
}
