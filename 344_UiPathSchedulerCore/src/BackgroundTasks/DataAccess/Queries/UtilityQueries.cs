/*
 * Builds a query that requests an exclusive SQL Server application lock through sp_getapplock and
 * selects the procedure's return code.
 */
using UiPath.Scheduler.Core.DataAccess;

namespace UiPath.Scheduler.Core.BackgroundTasks.DataAccess.Queries
{
    internal class UtilityQueries
    {
        /// <summary>
        /// The return code is captured and selected so it comes back as a scalar. It is
        /// non-negative when the lock is granted and negative on timeout, deadlock or error.
        /// </summary>
        private static readonly string _qAcquireLock = "\r\n    DECLARE @RETURN_VALUE INT = 0\r\n    EXEC @RETURN_VALUE = sp_getapplock @Resource = @Resource, @LockOwner = @LockOwner, @LockMode = @LockMode, @LockTimeout = @LockTimeout\r\n    SELECT @RETURN_VALUE";

        /// <summary>
        /// By default the wait is 30 seconds and the lock is owned by the transaction, which
        /// requires an open transaction and releases the lock when it ends.
        /// </summary>
        public SqlQuery CreateAcquireLockQuery(string resource, int lockTimeoutMilliseconds = 30000, string owner = "Transaction")
        {
            return new SqlQuery(_qAcquireLock).AddParameter("Resource", resource)
                .AddParameter("LockOwner", owner)
                .AddParameter("LockMode", "Exclusive")
                .AddParameter("LockTimeout", lockTimeoutMilliseconds);
        }
    }

}
