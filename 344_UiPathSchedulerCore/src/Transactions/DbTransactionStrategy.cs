/*
 * Runs a unit of work on explicit ADO.NET transactions instead of an ambient scope. Initialize
 * must be called first, because every other method except Commit and Dispose reads the stored
 * options. For transactional options the setup methods open the connection and begin a transaction
 * at the mapped isolation level. IsConnectionDataConfigured checks whether a connection's
 * transaction state matches the option, and Commit commits each connection.
 */
namespace UiPath.Scheduler.Core.Transactions;

using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

public sealed class DbTransactionStrategy : ITransactionStrategy
{
    /// <summary>
    /// This field is null until Initialize runs; the Setup and IsConnectionDataConfigured methods
    /// dereference it.
    /// </summary>
    private IUnitOfWorkOptions _options;

    public bool UseAmbientTransactions => false;
    
    public void Initialize(IUnitOfWorkOptions options)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    public async Task SetupConnectionAsync(DbConnectionData connectionData, CancellationToken ct = default)
    {
        if (connectionData == null)
            throw new ArgumentNullException(nameof(connectionData));
        
        // Only Required and RequiresNew open the connection and begin a transaction; None and
        // Suppress leave the connection untouched.
        if (_options.TransactionOption.IsTransactional())
        {
            await connectionData.OpenAsync(ct);
            // The System.Transactions isolation level is converted here, and a value without a
            // mapping throws NotImplementedException.
            connectionData.BeginTransaction(_options.IsolationLevel.ToSystemDataIsolationLevel());
        }
    }

    public void SetupConnection(DbConnectionData connectionData)
    {
        if (connectionData == null)
            throw new ArgumentNullException(nameof(connectionData));
        
        if (_options.TransactionOption.IsTransactional())
        {
            connectionData.Open();
            connectionData.BeginTransaction(_options.IsolationLevel.ToSystemDataIsolationLevel());
        }
    }

    public bool IsConnectionDataConfigured(DbConnectionData connectionData)
    {
        if (connectionData == null)
            throw new ArgumentNullException(nameof(connectionData));
        
        // RequiresNew is satisfied only by a transaction this connection owns; a transaction it
        // merely shares does not count. Suppress requires no transaction at all, and an unknown
        // option throws.
        return _options.TransactionOption switch
        {
            TransactionOption.None => true,
            TransactionOption.Required => connectionData.Transaction != null,
            TransactionOption.RequiresNew => connectionData.Transaction != null && connectionData.OwnTransaction,
            TransactionOption.Suppress => connectionData.Transaction == null,
            _ => throw new NotImplementedException()
        };
    }

    public void Commit(IEnumerable<DbConnectionData> allConnections)
    {
        // Connections commit one at a time in enumeration order, and an exception stops the loop
        // at the failing connection.
        foreach (var connection in allConnections)
            connection.Commit();
    }
    
    public void Dispose()
    {
        // ignored
    }
}
