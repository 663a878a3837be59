using System.Data;
using System.Data.Common;

namespace UiPath.Scheduler.Core.Transactions;

/// <summary>
/// Represents a connection and a supporting transaction.
/// </summary>
public sealed class DbConnectionData : IDisposable
{
    /// <inheritdoc/>
    public DbConnectionData(Func<DbConnection> connFactory)
        : this(connFactory(), null)
    {
        // Only a connection created through the factory is disposed by this instance.
        OwnConnection = true;
    }

    /// <inheritdoc/>
    public DbConnectionData(DbConnectionData outer)
        : this(outer.Connection, outer.Transaction)
    {
    }

    /// <inheritdoc/>
    public DbConnectionData(DbConnection connection, DbTransaction transaction)
    {
        Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        Transaction = transaction;

        OwnConnection = false;
        OpenedConnection = false;
        OwnTransaction = false;
    }

    /// <summary>
    /// Gets the current connection.
    /// </summary>
    public DbConnection Connection { get; private set; }

    /// <summary>
    /// Gets the current transaction, if any.
    /// </summary>
    public DbTransaction Transaction { get; private set; }

    /// <summary>
    /// Indicates if manages the lifetime of the connection instance.
    /// </summary>
    public bool OwnConnection { get; private set; }

    /// <summary>
    /// Indicates if the connection was opened by this instance.
    /// </summary>
    public bool OpenedConnection { get; private set; }

    /// <summary>
    /// Indicates if manages the lifetime of the transaction instance.
    /// </summary>
    public bool OwnTransaction { get; private set; }

    /// <summary>
    /// Opens the connection instance.
    /// </summary>
    /// <returns><c>false</c> if the connection was already open, <c>true</c> otherwise.</returns>
    public async Task<bool> OpenAsync(CancellationToken ct = default)
    {
        // An already open connection is left as it is, and OpenedConnection stays false, so Close
        // will not close a connection this instance did not open.
        if (Connection.State == ConnectionState.Open)
        {
            return false;
        }

        await Connection.OpenAsync(ct);
        OpenedConnection = true;

        return true;
    }

    /// <summary>
    /// Opens the connection instance synchronously.
    /// </summary>
    /// <returns><c>false</c> if the connection was already open, <c>true</c> otherwise.</returns>
    public bool Open()
    {
        if (Connection.State == ConnectionState.Open)
        {
            return false;
        }

        Connection.Open();
        OpenedConnection = true;

        return true;
    }

    /// <summary>
    /// Begins a database transaction.
    /// </summary>
    public void BeginTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
    {
        // Any existing transaction is kept, whether it is owned or inherited, and the isolation
        // level argument is then ignored.
        if (Transaction != null)
        {
            return;
        }

        Transaction = Connection.BeginTransaction(isolationLevel);
        OwnTransaction = true;
    }

    /// <summary>
    /// Commits database transaction.
    /// </summary>
    public void Commit()
    {
        if (Transaction != null)
        {
            // Borrowed transactions are only let go here. Only the owner commits.
            if (OwnTransaction)
            {
                Transaction.Commit();
            }
            Transaction = null;
        }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        // The transaction is released before the connection. Disposing an uncommitted owned
        // transaction rolls it back.
        CloseTransaction();
        CloseConnection();
    }

    internal void CloseTransaction()
    {
        if (Transaction != null)
        {
            if (OwnTransaction)
            {
                Transaction.Dispose();
            }
            Transaction = null;
        }
    }

    internal void CloseConnection()
    {
        if (Connection != null)
        {
            try
            {
                // The connection is closed only if this instance opened it, but it is always
                // disposed when owned, even if closing throws.
                if (OpenedConnection && Connection.State == ConnectionState.Open)
                {
                    Connection.Close();
                }
            }
            finally
            {
                if (OwnConnection)
                {
                    Connection.Dispose();
                }
            }
            Connection = null;
        }
    }
}
