using System.Data.Common;

namespace UiPath.Scheduler.Core.Transactions;

/// <summary>
/// This implementation <em>supports</em> ambient transactions via <see cref="TransactionScope"/>.<br/>
/// For the database operations performed within a unit of work using this class,
/// the transaction participation is handled by the underlying database layer based on the DB connection that gets used.<br/>
/// All connections used are generated using the same <see cref="DbProviderFactory"/>, provided in the ctor.<br/>
/// If the <see cref="TransactionScope"/> participation is not established, the participation is handled using DB transactions.
/// The same applies for <see cref="TransactionOption.Suppress"/>.
/// </summary>
public class UnitOfWork : IUnitOfWork, IRetryableUnitOfWork
{
    /// <summary>
    /// The unit of work of the current async flow. Units nest by chaining through _outerUow.
    /// </summary>
    private static readonly AsyncLocal<UnitOfWork?> _currentUow = new();

    protected readonly UnitOfWork? _outerUow;
    protected readonly DbProviderFactory _dbProviderFactory;
    protected readonly ITransactionStrategy _transactionStrategy;
    protected readonly Dictionary<string, DbConnectionData> _connections = new();

    private IDictionary<string, object?>? _properties;
    private List<Func<Task>>? _onCompletedAsyncHandlers;
    private List<Action>? _onCompletedHandlers;
    private EventHandler? _onDisposed;

    public UnitOfWork(
        DbProviderFactory dbProviderFactory,
        ITransactionStrategy transactionStrategy,
        IUnitOfWorkOptions options,
        IDictionary<string, object?>? properties = null)
    {
        _dbProviderFactory = dbProviderFactory;
        _transactionStrategy = transactionStrategy;

        Options = options;
        _properties = properties;

        // This must run before the unit becomes current. With TransactionScopeStrategy the scope
        // is created here.
        _transactionStrategy.Initialize(options);

        _outerUow = _currentUow.Value;
        if (_outerUow != null)
        {
            InitializeFromOuterOuw(_outerUow);
        }

        _currentUow.Value = this;

        // Retry is safe only when this unit takes part in a transaction owned by a transactional
        // unit.
        SafeToRetry = options.TransactionOption != TransactionOption.Suppress
                      && this.GetTransactionOwner()!.Options.TransactionOption.IsTransactional();

        // Work done under Suppress is not rolled back with the outer transaction, so none of the
        // outer units can be retried safely.
        if (options.TransactionOption == TransactionOption.Suppress)
        {
            var tmp = this as IUnitOfWork;
            while ((tmp = tmp.OuterUow) is IRetryableUnitOfWork retryableOuw)
            {
                retryableOuw.SafeToRetry = false;
            }
        }
    }

    public static IUnitOfWork? CurrentUow => _currentUow.Value;

    public IUnitOfWorkOptions Options { get; }
    public IUnitOfWork? OuterUow => _outerUow;
    public bool IsActive => _currentUow.Value == this;
    public bool SafeToRetry { get; set; }
    public bool IsCompleted { get; set; }

    /// <summary>
    /// Calling this again has no effect. It commits first, then restores the outer unit as current,
    /// and only then runs the completion handlers.
    /// </summary>
    public virtual async Task CompleteAsync(CancellationToken ct = default)
    {
        if (IsCompleted)
        {
            return;
        }

        await SaveChangesAsync(ct);
        _transactionStrategy.Commit(_connections.Values);

        // A nested transaction that has committed cannot be undone by the outer units, so they
        // must no longer retry.
        if (Options.TransactionOption == TransactionOption.RequiresNew)
        {
            var tmp = this as IUnitOfWork;
            while ((tmp = tmp.OuterUow) is IRetryableUnitOfWork retryableOuw)
            {
                retryableOuw.SafeToRetry = false;
            }
        }

        // The outer unit is restored before the handlers run, so work started by a handler does
        // not join this finished unit.
        _currentUow.Value = _outerUow;

        if (_onCompletedHandlers != null)
        {
            foreach (var onCompletedHandler in _onCompletedHandlers)
            {
                onCompletedHandler();
            }
        }

        if (_onCompletedAsyncHandlers != null)
        {
            foreach (var onCompletedAsyncHandler in _onCompletedAsyncHandlers)
            {
                await onCompletedAsyncHandler();
            }
        }

        IsCompleted = true;
    }

    public virtual Task SaveChangesAsync(CancellationToken ct = default)
    {
        return Task.CompletedTask;
    }

    public async Task<DbConnectionData> GetDbConnectionDataAsync(string connectionString,
        CancellationToken ct = default)
    {
        // A cached entry is reused only while its transaction state still matches this unit's
        // option.
        if (_connections.TryGetValue(connectionString, out var connectionData)
            && _transactionStrategy.IsConnectionDataConfigured(connectionData))
        {
            return connectionData;
        }

        // A unit that does not own the transaction takes the connection from the owning outer
        // unit, so both share its DB transaction. _outerUow cannot be null here, because a unit
        // with no outer unit always owns its transaction.
        if (!_transactionStrategy.UseAmbientTransactions && !this.IsTransactionOwner())
        {
            var outerConnectionData = await _outerUow!.GetDbConnectionDataAsync(connectionString, ct);
            if (Options.TransactionOption.CanReuseOuterScopeConnectionData(outerConnectionData))
            {
                connectionData = new DbConnectionData(outerConnectionData);
            }
        }

        // No reusable connection was found, so a new one is created and owned here.
        connectionData ??= new DbConnectionData(() =>
        {
            var conn = _dbProviderFactory.CreateConnection()!;
            conn.ConnectionString = connectionString;
            return conn;
        });

        await _transactionStrategy.SetupConnectionAsync(connectionData, ct);
        _connections[connectionString] = connectionData;

        return connectionData;
    }

    public DbConnectionData GetDbConnectionData(string connectionString)
    {
        if (_connections.TryGetValue(connectionString, out var connectionData)
            && _transactionStrategy.IsConnectionDataConfigured(connectionData))
        {
            return connectionData;
        }

        if (!_transactionStrategy.UseAmbientTransactions && !this.IsTransactionOwner())
        {
            var outerConnectionData = _outerUow!.GetDbConnectionData(connectionString);
            if (Options.TransactionOption.CanReuseOuterScopeConnectionData(outerConnectionData))
            {
                connectionData = new DbConnectionData(outerConnectionData);
            }
        }

        connectionData ??= new DbConnectionData(() =>
        {
            var conn = _dbProviderFactory.CreateConnection()!;
            conn.ConnectionString = connectionString;
            return conn;
        });

        _transactionStrategy.SetupConnection(connectionData);
        _connections[connectionString] = connectionData;

        return connectionData;
    }

    public async Task UseConnectionDataAsync(DbConnectionData connectionData, string connectionString,
        CancellationToken ct = default)
    {
        // Only one connection per connection string. Passing the same connection again does
        // nothing.
        if (_connections.TryGetValue(connectionString, out var _connectionData))
        {
            if (_connectionData.Connection == connectionData.Connection)
            {
                return;
            }

            throw new NotSupportedException(
                "Attempting to use multiple connection instances for the same connection string is not permitted");
        }

        await _transactionStrategy.SetupConnectionAsync(connectionData, ct);
        _connections[connectionString] = connectionData;
    }

    public void UseConnectionData(DbConnectionData connectionData, string connectionString)
    {
        if (_connections.TryGetValue(connectionString, out var _connectionData))
        {
            if (_connectionData.Connection == connectionData.Connection)
            {
                return;
            }

            throw new NotSupportedException(
                "Attempting to use multiple connection instances for the same connection string is not permitted");
        }

        _transactionStrategy.SetupConnection(connectionData);
        _connections[connectionString] = connectionData;
    }

    public event EventHandler Disposed
    {
        add => _onDisposed += value;
        remove => _onDisposed -= value;
    }

    public void AddOnCompletedHandler(Action onCompleted)
    {
        (_onCompletedHandlers ??= new()).Add(onCompleted);
    }

    public void AddOnCompletedAsyncHandler(Func<Task> onCompleted)
    {
        (_onCompletedAsyncHandlers ??= new()).Add(onCompleted);
    }

    public bool TryGetPropertyValue<T>(string name, out T value)
    {
        value = default!;

        if (_properties?.TryGetValue(name, out object? val) == true && val is T v)
        {
            value = v;
            return true;
        }

        return false;
    }

    public void SetPropertyValue<T>(string name, T value)
    {
        if (_properties == null)
        {
            _properties = new Dictionary<string, object?>();
        }

        _properties[name] = value;
    }

    public virtual void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing owned transactions and connections here rolls back anything not yet committed.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        foreach (var conn in _connections.Values)
        {
            conn.Dispose();
        }

        _transactionStrategy.Dispose();

        _onCompletedHandlers = null;
        _onCompletedAsyncHandlers = null;

        _onDisposed?.Invoke(this, EventArgs.Empty);
        _onDisposed = null;

        // Restores the outer unit only when CompleteAsync has not already done so.
        if (IsActive)
        {
            _currentUow.Value = _outerUow;
        }
    }

    /// <summary>
    /// Copies outer connections, without owning them, wherever the option allows sharing.
    /// </summary>
    protected virtual void InitializeFromOuterOuw(UnitOfWork outerUow)
    {
        if (_transactionStrategy.UseAmbientTransactions)
        {
            var currentAmbientTransactionOption = this.GetCurrentAmbientTransactionOption();

            if (currentAmbientTransactionOption != null
                && Options.TransactionOption.CanReuseAmbientConnectionData(currentAmbientTransactionOption.Value))
            {
                foreach (var kvp in outerUow._connections)
                {
                    _connections[kvp.Key] = new DbConnectionData(kvp.Value);
                }
            }
        }
        else
        {
            foreach (var kvp in outerUow._connections)
            {
                var connectionData = kvp.Value;
                if (Options.TransactionOption.CanReuseOuterScopeConnectionData(connectionData))
                {
                    _connections[kvp.Key] = new DbConnectionData(connectionData);
                }
            }
        }
    }
}
