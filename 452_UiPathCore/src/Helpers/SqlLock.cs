using System;
using System.Data;
using System.Data.SqlClient;
using UiPath.Core.Settings;

namespace UiPath.Core.Helpers
{
    /// <summary>
    /// Implements an application defined lock using System.Data.SqlClient to acquire and release the lock at the given
    /// resource.
    ///
    /// This lock should be used with using-block (e.g. using(var lock=new SqlLock("abc")){}) to assert a successful
    /// dispose().
    /// </summary>
    public class SqlLock : IDisposable
    {
        /// <summary>
        /// Also appears in the error message, so a readable resource name helps diagnosis.
        /// </summary>
        private readonly string _resource;

        private SqlConnection _connection;


        /// <summary>
        /// Acquires the lock immediately and throws if another session holds it. There is no
        /// waiting.
        /// </summary>
        public SqlLock(string resource)
        {
            this._resource = resource;
            this.AcquireLock();
        }


        public void Dispose()
        {
            this.ReleaseLock();
        }

        private void AcquireLock()
        {
            try
            {
                // create non pooled connection - isolate sp_getapplock to this connection, as application lock is
                // released when the call ends on the releasing session. So, any not handled exception will release the lock.
                var connBuilder = new SqlConnectionStringBuilder(ApplicationSettings.DefaultConnectionString) { Pooling = false };
                this._connection = new SqlConnection(connBuilder.ConnectionString);

                this._connection.Open();

                var command = new SqlCommand("sp_getapplock", this._connection) { CommandType = System.Data.CommandType.StoredProcedure };
                var returnValue = command.Parameters.Add("@returnValue", SqlDbType.Int);
                returnValue.Direction = ParameterDirection.ReturnValue;
                command.Parameters.Add(new SqlParameter("@Resource", $"{this._resource}"));
                command.Parameters.Add(new SqlParameter("@LockMode", "Exclusive"));
                // A timeout of 0 fails at once with -1 when the lock is already held.
                command.Parameters.Add(new SqlParameter("@LockTimeout", "0"));
                // Ties the lock to the session, so it lasts until the dedicated connection closes
                // and not only until a transaction ends.
                command.Parameters.Add(new SqlParameter("@LockOwner", "Session"));
                command.ExecuteNonQuery();
                // sp_getapplock returns 0 or 1 on success and a negative value on failure.
                if ((int)returnValue.Value < 0) // has failed
                {
                    var errorCause = "Unknown error.";
                    switch ((int)returnValue.Value)
                    {
                        case -1:
                            errorCause = "The lock request timed out.";
                            break;
                        case -2:
                            errorCause = "The lock request was canceled.";
                            break;
                        case -3:
                            errorCause = "The lock request was chosen as a deadlock victim.";
                            break;
                        case -999:
                            errorCause = "Parameter validation or other call error.";
                            break;
                    }

                    throw new Exception(errorCause);
                }
            }
            catch(Exception ex)
            {
                // Closes the connection so a half-acquired state leaves neither a lock nor an open
                // connection behind.
                ReleaseLock();
                throw new Exception($"Cannot acquire database lock on {_resource}. {ex.Message}");
            }
        }

        private void ReleaseLock()
        {
            // Idempotent. Calling it again, or after a failed acquire, does nothing.
            if (_connection != null)
            {
                // closing connection releases the lock acquired by sp_getapplock
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
