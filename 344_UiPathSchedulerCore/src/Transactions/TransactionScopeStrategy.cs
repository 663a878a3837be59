/*
 * Runs a unit of work inside a System.Transactions ambient scope instead of explicit connection
 * transactions. Initialize creates the TransactionScope, or none for the None option. Commit
 * completes and disposes the scope, while Dispose without a Commit disposes it uncompleted, which
 * rolls it back. Connection setup is a no-op here, and every connection is reported as configured.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;

namespace UiPath.Scheduler.Core.Transactions;

public sealed class TransactionScopeStrategy: ITransactionStrategy
{
    private TransactionScope _ts;
        
    public bool UseAmbientTransactions => true;
    
    public void Initialize(IUnitOfWorkOptions options)
    {
        if (options == null)
            throw new ArgumentNullException(nameof(options));
        
        var scopeOption = options.TransactionOption.ToTransactionScopeOption();

        if (scopeOption != null)
        {
            // Enabling async flow lets the ambient transaction follow the code across awaits.
            _ts = new TransactionScope(
                scopeOption.Value,
                new TransactionOptions
                {
                    IsolationLevel = options.IsolationLevel,
                },
                TransactionScopeAsyncFlowOption.Enabled);
        }
    }

    public Task SetupConnectionAsync(DbConnectionData connectionData, CancellationToken ct = default)
    {
        return Task.CompletedTask;
    }

    public void SetupConnection(DbConnectionData connectionData)
    {
    }

    public bool IsConnectionDataConfigured(DbConnectionData connectionData)
    {
        return true;
    }

    public void Commit(IEnumerable<DbConnectionData> allConnections)
    {
        // The connection list is ignored, and without a scope there is nothing to commit.
        if (_ts == null)
            return;
        
        _ts.Complete();
        _ts.Dispose();
        // Clearing the field makes a later Commit or Dispose a no-op, so the scope is disposed
        // only once.
        _ts = null;
    }

    public void Dispose()
    {
        if (_ts == null)
            return;
        
        _ts.Dispose();
        _ts = null;
    }
}
