/*
 * Gives each connection of a unit of work its own database transaction when the unit's option is
 * Required or RequiresNew. The unit of work calls Initialize first, then a Setup method each time
 * it hands out connection data, and Commit when it completes. Initialize must come first, because
 * the other methods dereference the stored options.
 */
namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

/// <summary>
/// A transaction strategy using regular DB transactions, one transaction per connection.
/// All transactional connections can later be committed all at once using <see cref="DbTransactionStrategy.Commit"/>.
/// </summary>
public sealed class DbTransactionStrategy : ITransactionStrategy
{
    private IUnitOfWorkOptions? _options;

    /// <inheritdoc/>
    public bool UseAmbientTransactions => false;

    /// <inheritdoc/>
    public void Initialize(IUnitOfWorkOptions options)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    /// <inheritdoc/>
    public async Task SetupConnectionAsync(DbConnectionData connectionData, CancellationToken ct = default)
    {
        if (connectionData == null)
        {
            throw new ArgumentNullException(nameof(connectionData));
        }

        // Open and BeginTransaction each do nothing if already done. So data that wraps an outer
        // unit's open, transactional connection passes through unchanged and keeps the outer
        // transaction.
        if (_options!.TransactionOption.IsTransactional())
        {
            await connectionData.OpenAsync(ct);
            connectionData.BeginTransaction(_options.IsolationLevel.ToSystemDataIsolationLevel());
        }
    }

    /// <inheritdoc/>
    public void SetupConnection(DbConnectionData connectionData)
    {
        if (connectionData == null)
        {
            throw new ArgumentNullException(nameof(connectionData));
        }

        if (_options!.TransactionOption.IsTransactional())
        {
            connectionData.Open();
            connectionData.BeginTransaction(_options.IsolationLevel.ToSystemDataIsolationLevel());
        }
    }

    /// <inheritdoc/>
    public bool IsConnectionDataConfigured(DbConnectionData connectionData)
    {
        if (connectionData == null)
        {
            throw new ArgumentNullException(nameof(connectionData));
        }

        // Decides whether cached connection data still fits the option. Under RequiresNew, a
        // wrapper that shares an outer transaction it does not own is rejected, so a fresh
        // connection with its own transaction gets made. Under Suppress, any transaction
        // disqualifies it.
        return _options!.TransactionOption switch
        {
            TransactionOption.None or TransactionOption.DisabledForeignKeys => true,
            TransactionOption.Required => connectionData.Transaction != null,
            TransactionOption.RequiresNew => connectionData.Transaction != null && connectionData.OwnTransaction,
            TransactionOption.Suppress => connectionData.Transaction == null,
            _ => throw new NotImplementedException()
        };
    }

    /// <inheritdoc/>
    public void Commit(IEnumerable<DbConnectionData> allConnections)
    {
        // Each DbConnectionData commits only a transaction it began itself; wrappers of outer data
        // just drop their reference, leaving the commit to the outer unit.
        foreach (var cd in allConnections)
        {
            cd.Commit();
        }
    }

    /// <inheritdoc/>
    public void Dispose() { }
}
