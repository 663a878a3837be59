using System;
using System.Data;
using System.Data.SqlClient;

namespace UiPath.Orchestrator.Core.Helpers
{
    /// <summary>
    /// An application lock held in SQL Server (sp_getapplock, exclusive, owned by the session) on its
    /// own unpooled connection, waiting at most the given timeout; disposing closes the connection,
    /// which releases the lock. Use it in a using block.
    /// </summary>
    public class SqlLock : IDisposable
    {
        private readonly string _resource;
        private SqlConnection _connection;

        public SqlLock(string resource, string connectionString, int timeoutMilliseconds)
        {
            _resource = resource;
            AcquireLock(connectionString, timeoutMilliseconds);
        }

        public void Dispose()
        {
            ReleaseLock();
        }

        private void AcquireLock(string connectionString, int timeoutMilliseconds)
        {
            try
            {
                var connBuilder = new SqlConnectionStringBuilder(connectionString) { Pooling = false };
                _connection = new SqlConnection(connBuilder.ConnectionString);
                _connection.Open();

                using var command = new SqlCommand("sp_getapplock", _connection) { CommandType = CommandType.StoredProcedure };
                var returnValue = command.Parameters.Add("@returnValue", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(new SqlParameter("@Resource", _resource));
                command.Parameters.Add(new SqlParameter("@LockMode", "Exclusive"));
                command.Parameters.Add(new SqlParameter("@LockTimeout", timeoutMilliseconds));
                command.Parameters.Add(new SqlParameter("@LockOwner", "Session"));
                command.CommandTimeout = Math.Max(30, timeoutMilliseconds / 1000 + 30);
                command.ExecuteNonQuery();

                var result = (int)returnValue.Value;
                if (result < 0)
                {
                    throw new Exception(result switch
                    {
                        -1 => "The lock request timed out.",
                        -2 => "The lock request was canceled.",
                        -3 => "The lock request was chosen as a deadlock victim.",
                        -999 => "Parameter validation or other call error.",
                        _ => "Unknown error."
                    });
                }
            }
            catch (Exception ex)
            {
                ReleaseLock();
                throw new Exception($"Cannot acquire database lock on {_resource}. {ex.Message}", ex);
            }
        }

        private void ReleaseLock()
        {
            _connection?.Dispose();
            _connection = null;
        }
    }
}
