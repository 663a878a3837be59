/*
 * Takes an exclusive SQL Server application lock on a resource name through sp_getapplock, on the
 * connection of the unit of work that was current at construction. WaitAsync opens that connection
 * and binds the lock to the active transaction if there is one, or to the session otherwise. It
 * returns an async dispose action. Session locks are freed by Release through sp_releaseapplock.
 * Transaction locks end with their transaction, so their dispose action does nothing.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.UnitOfWork;

namespace UiPath.TestManagementHub.Common.Synchronization;

public class SqlServerSemaphoreSlim
{
    private readonly IUnitOfWork _uow;
    private readonly string _resourceName;

    public SqlServerSemaphoreSlim(IUnitOfWorkProvider uowProvider, string resourceName)
    {
        _resourceName = resourceName;
        // The unit of work is read once here. A later change to the provider's current unit of
        // work does not reach this instance, and a null provider or null Current throws
        // immediately.
        _uow = uowProvider?.Current ?? throw new ArgumentNullException(nameof(IUnitOfWork));
    }


    public async Task<AsyncDisposeAction> WaitAsync(int timeOutMs, CancellationToken cancellationToken)
    {
        var connData = _uow.GetDbConnectionData(cancellationToken);
        var lockOwner = "Session";
        try
        {
            await connData.OpenAsync();

            await using (var cmd = connData.Connection.CreateCommand())
            {
                // A transaction-owned lock must be requested inside that transaction, and SQL
                // Server frees it when the transaction commits or rolls back.
                if (connData.Transaction != null)
                {
                    lockOwner = "Transaction";
                    cmd.Transaction = connData.Transaction;
                }

                cmd.CommandType = CommandType.Text;
                cmd.CommandText =
                    "EXEC @RETURN_VALUE = sp_getapplock @Resource=@Resource,@LockOwner=@LockOwner,@LockMode=@LockMode,@LockTimeout=@LockTimeout";
                cmd.Parameters.Add(new SqlParameter("Resource", _resourceName));
                cmd.Parameters.Add(new SqlParameter("LockOwner", lockOwner));
                cmd.Parameters.Add(new SqlParameter("LockMode", "Exclusive"));
                cmd.Parameters.Add(new SqlParameter("LockTimeout", timeOutMs));
                var returnParam = new SqlParameter("RETURN_VALUE", SqlDbType.Int)
                {
                    Direction = ParameterDirection.Output
                };
                cmd.Parameters.Add(returnParam);
                // The command is cut off after 10 seconds. A LockTimeout above 10000 ms therefore
                // cannot wait its full length, and the resulting error is wrapped by the catch
                // below.
                cmd.CommandTimeout = 10;

                await cmd.ExecuteNonQueryAsync(cancellationToken);
                var lockResult = (int) cmd.Parameters["RETURN_VALUE"].Value;

                // sp_getapplock returns 0 or 1 when the lock is granted and a negative code for
                // timeout, cancellation, deadlock or error. A negative code becomes an exception
                // here and is then wrapped below.
                if (lockResult < 0)
                    throw new Exception($"Failed to acquire lock: {lockResult}");
            }
        }
        catch (Exception e)
        {
            // Connection, command, timeout and cancellation failures all reach the caller as
            // LockAcquireException, with the original exception kept as the inner exception.
            throw new LockAcquireException("Unable to perform lock. Too many concurrent processes are attempting to access " + _resourceName, e);
        }

        return lockOwner == "Session"
            ? new AsyncDisposeAction(() => Release(cancellationToken))
            : new AsyncDisposeAction(() => Task.CompletedTask);
    }

    private async Task Release(CancellationToken cancellationToken)
    {
        var connData = _uow.GetDbConnectionData(cancellationToken);

        // Any failure while releasing is swallowed, so disposing the action returned for a session
        // lock does not throw.
        try
        {
            await connData.OpenAsync();

            await using var cmd = connData.Connection.CreateCommand();
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandText = "sp_releaseapplock";
            cmd.Parameters.Add(new SqlParameter("Resource", _resourceName));
            cmd.Parameters.Add(new SqlParameter("LockOwner", "Session"));
            cmd.CommandTimeout = 10;

            await cmd.ExecuteNonQueryAsync(cancellationToken);
        }
        catch (Exception)
        {
        }
    }
}
