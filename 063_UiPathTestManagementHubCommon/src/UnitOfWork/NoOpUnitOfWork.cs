/*
 * Wraps one existing DbContext behind IAppUnitOfWork without opening connections or transactions
 * of its own. It reports Suppress options, is neither active nor completed, and has no outer unit
 * of work. CompleteAsync saves the wrapped context and then awaits the registered completion
 * handlers in order. Every context request returns the wrapped instance, whatever connection
 * string is given. The connection-data members and AddOnCompletedHandler throw
 * NotImplementedException.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Common.UnitOfWork;

public class NoOpUnitOfWork : IAppUnitOfWork
{
    private List<Func<Task>> _onCompletedHandlers;
    private EventHandler _onDisposed;
    private readonly DbContext _implicitDbContext;
    private readonly UnitOfWorkOptions _options = new UnitOfWorkOptions {TransactionOption = TransactionOption.Suppress};

    public NoOpUnitOfWork(DbContext implicitDbContext)
    {
        _implicitDbContext = implicitDbContext;
    }

    public event EventHandler Disposed
    {
        add => _onDisposed += value;
        remove => _onDisposed -= value;
    }

    public IUnitOfWorkOptions Options => _options;
    public bool IsActive => false;
    public bool IsCompleted => false;
    public IUnitOfWork OuterUow => null;

    public TDbContext GetDbContext<TDbContext>() where TDbContext : DbContext
    {
        // The type must match exactly. For example, if a MyContext is wrapped,
        // GetDbContext<DbContext>() throws NotSupportedException, as does any other base or
        // derived type.
        if (_implicitDbContext.GetType() != typeof(TDbContext))
            throw new NotSupportedException();

        return (TDbContext) (object) _implicitDbContext;
    }

    public async Task CompleteAsync(CancellationToken ct = default)
    {
        // Handlers run only after the save succeeds, and a failing save leaves them uncalled.
        await SaveChangesAsync(ct);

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

    public void AddOnCompletedHandler(Action onCompleted)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Dispose leaves the wrapped context undisposed; it only drops the handlers and raises
    /// Disposed, and only the first call raises it.
    /// </summary>
    public void Dispose()
    {
        _onCompletedHandlers = null;
        _onDisposed?.Invoke(this, EventArgs.Empty);
        _onDisposed = null;
    }

    public DbConnectionData GetDbConnectionData() => throw new NotImplementedException();
    public DbConnectionData GetDbConnectionData(string connectionString) => throw new NotImplementedException();

    public Task<DbConnectionData> GetDbConnectionDataAsync(string connectionString, CancellationToken ct = default)
        => throw new NotImplementedException();

    public void UseConnectionData(DbConnectionData connectionData, string connectionString)
        => throw new NotImplementedException();

    public Task UseConnectionDataAsync(DbConnectionData connectionData, string connectionString,
        CancellationToken ct = default) => throw new NotImplementedException();

    public Task<TDbContext> GetDbContextAsync<TDbContext>(string connectionString, CancellationToken ct = default)
        where TDbContext : DbContext
        => Task.FromResult(GetDbContext<TDbContext>());

    /// <summary>
    /// The connection string is ignored, so this returns the same wrapped instance as the
    /// parameterless overload.
    /// </summary>
    public TDbContext GetDbContext<TDbContext>(string connectionString) where TDbContext : DbContext
        => GetDbContext<TDbContext>();

    public Task SaveChangesAsync(CancellationToken ct = default)
    {
        return _implicitDbContext.SaveChangesAsync(ct);
    }
}
