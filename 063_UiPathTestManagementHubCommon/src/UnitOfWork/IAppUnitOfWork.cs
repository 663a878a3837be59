/*
 * Unit of work over Entity Framework that combines the scheduler's unit-of-work contracts, hands
 * out typed DbContexts and connection data, and exposes a Disposed event.
 */
namespace UiPath.TestManagementHub.Common.UnitOfWork;

using System;
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;

public interface IAppUnitOfWork : IEFUnitOfWork, IUnitOfWork, IDisposable
{
    event EventHandler Disposed;
    TDbContext GetDbContext<TDbContext>() where TDbContext : DbContext;

    DbConnectionData GetDbConnectionData();
}
