/*
 * Uses one System.Transactions scope per unit of work instead of per-connection transactions. The
 * scope is created in Initialize, completed in Commit, and disposed in Commit or Dispose,
 * whichever comes first. The connection setup hooks do nothing, so the strategy does not touch
 * connections.
 */
using System.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.Transactions;

/// <summary>
/// A strategy that relies on the <see cref="TransactionScope"/> ambient transaction.
/// </summary>
public sealed class TransactionScopeStrategy : ITransactionStrategy
{
    private TransactionScope? _ts;

    /// <inheritdoc/>
    public bool UseAmbientTransactions => true;

    /// <inheritdoc/>
    public void Initialize(IUnitOfWorkOptions options)
    {
        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        var scopeOption = options.TransactionOption.ToTransactionScopeOption();
        if (scopeOption != null)
        {
            // Async flow is enabled so the ambient transaction follows the unit of work across
            // awaits.
            _ts = new TransactionScope(scopeOption.Value,
                new TransactionOptions { IsolationLevel = options.IsolationLevel },
                TransactionScopeAsyncFlowOption.Enabled);
        }
    }

    /// <inheritdoc/>
    public Task SetupConnectionAsync(DbConnectionData connectionData, CancellationToken ct = default)
    {
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    public void SetupConnection(DbConnectionData connectionData)
    {
    }

    /// <inheritdoc/>
    public bool IsConnectionDataConfigured(DbConnectionData connectionData)
    {
        // Connections never need reconfiguring here, so cached connection data is always reused.
        return true;
    }

    /// <inheritdoc/>
    public void Commit(IEnumerable<DbConnectionData> allConnections)
    {
        if (_ts == null)
        {
            return;
        }

        //Mark the transaction as complete and disposes.
        _ts.Complete();
        _ts.Dispose();
        // Cleared so a later Dispose does not dispose the scope a second time.
        _ts = null;
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        if (_ts == null)
        {
            return;
        }

        // A scope disposed without Complete rolls back, which is what happens when a unit is
        // disposed without being completed.
        _ts.Dispose();
        _ts = null;
    }
}
