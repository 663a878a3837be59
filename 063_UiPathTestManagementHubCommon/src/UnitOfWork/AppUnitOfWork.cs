/*
 * Entity Framework unit of work tied to one connection string, adding completion callbacks and a
 * Disposed event to EFUnitOfWork. CompleteAsync lets the base complete first, then awaits each
 * registered handler in the order it was added. Dispose runs the base disposal, drops the handlers
 * and raises Disposed. Contexts are built over the unit's connection with SQL Server and
 * lazy-loading proxies.
 */
using UiPath.Scheduler.Core.Transactions;
using UiPath.Scheduler.EntityFrameworkCore;
using UiPath.Scheduler.EntityFrameworkCore.Transactions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.Common.UnitOfWork;

public class AppUnitOfWork : EFUnitOfWork, IAppUnitOfWork
{
    private readonly string _connectionString;
    private readonly IContextPropertiesProvider _contextPropertiesProvider;
    private List<Func<Task>> _onCompletedHandlers;
    private EventHandler _onDisposed;

    public AppUnitOfWork(
        string connectionString,
        IContextPropertiesProvider contextPropertiesProvider,
        ITransactionStrategy transactionStrategy,
        IUnitOfWorkOptions options) : base(transactionStrategy, options)
    {
        _connectionString = connectionString;
        _contextPropertiesProvider = contextPropertiesProvider;
    }

    public event EventHandler Disposed
    {
        add => _onDisposed += value;
        remove => _onDisposed -= value;
    }

    public virtual TDbContext GetDbContext<TDbContext>() where TDbContext : DbContext
        => base.GetDbContext<TDbContext>(_connectionString);

    public DbConnectionData GetDbConnectionData() => base.GetDbConnectionData(_connectionString);

    public override async Task CompleteAsync(CancellationToken ct = default)
    {
        // Handlers run only after the base completion succeeds. If it throws, none of them run,
        // and a handler that throws stops the ones after it.
        await base.CompleteAsync(ct);

        if (_onCompletedHandlers == null)
        {
            return;
        }

        foreach (var handler in _onCompletedHandlers)
        {
            await handler.Invoke();
        }
    }

    public void AddOnCompletedAsyncHandler(Func<Task> onCompleted)
    {
        (_onCompletedHandlers ??= new List<Func<Task>>()).Add(onCompleted);
    }

    public override void Dispose()
    {
        base.Dispose();
        _onCompletedHandlers = null;
        _onDisposed?.Invoke(this, EventArgs.Empty);
        // Clearing the delegate after raising it means a second Dispose call raises nothing.
        _onDisposed = null;
    }

    protected override TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
    {
        var options = new DbContextOptionsBuilder<TDbContext>()
            .UseSqlServer(dbConnectionData.Connection)
            .UseLazyLoadingProxies()
            .Options;

        // TDbContext needs a public constructor taking an IContextPropertiesProvider and then the
        // options, in that order; otherwise Activator.CreateInstance throws.
        var context = (TDbContext) Activator.CreateInstance(
            typeof(TDbContext),
            _contextPropertiesProvider,
            options);

        return context;
    }
}
