using Microsoft.Data.SqlClient;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Common.Database
{
    public static class DatabaseExtensions
    {
        private const int UniqueIndexViolation = 2601;
        private const int PrimaryKeyViolation = 2627;

        /// <summary>
        /// Walks the inner exception chain; the first SqlException decides, and deeper exceptions
        /// are not examined.
        /// </summary>
        public static bool IsDuplicateKeyException(this Exception ex)
        {
            while (ex != null)
            {
                if (ex is CustomDuplicateKeyException)
                {
                    return true;
                }

                if (ex is not SqlException sqlException)
                {
                    ex = ex.InnerException;
                    continue;
                }

                // 2601 is a unique index violation and 2627 a primary key violation; both mean the
                // row already exists.
                return sqlException.Number == UniqueIndexViolation ||
                       sqlException.Number == PrimaryKeyViolation;
            }

            return false;
        }

        /// <summary>
        /// True for transient SQL errors or a TimeoutException anywhere in the inner chain.
        /// </summary>
        public static bool IsAnyRetryableException(this Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            if (ex is SqlException sqlEx)
            {
                // One matching SqlError among several is enough to call the whole exception
                // retryable.
                foreach (SqlError error in sqlEx.Errors)
                {
                    switch (error.Number)
                    {
                        case -2:    // Client Timeout
                        case 2:     // TCP Error / Timeouts
                        case 20:    // Instance does not support encryption during connection
                        case 26:    // Error Locating Server/Instance Specified
                        case 40:    // Could not open a connection to SQL Server
                        case 64:    // A connection was successfully established with the server, but deep failure (often network switch glitches)
                        case 121:   // Semaphore Timeout
                        case 233:   // No Process on other end of pipe (connection closed unexpectedly)
                        case 258:   // Wait operation timed out
                        case 1205:  // Deadlock Victim
                        case 1222:  // Lock Request Timeout
                        case 10053: // General Network Error
                        case 10054: // Connection Forcibly Closed by Remote Host
                        case 10060: // Network Timeout
                        case 10928: // Resource Governor: Instance limit reached
                        case 10929: // Resource Governor: Worker thread limit reached
                        case 40197: // Service Busy (Common in Azure SQL)
                        case 40501: // The service is currently busy
                        case 40613: // Database unavailable (Azure Failover)
                        case 41301: // Dependency failure (In-Memory OLTP commit failure)
                        case 41302: // Update conflict (record updated in another transaction)
                        case 41305: // Repeatable read validation failure (In-Memory OLTP)
                        case 41325: // Serializable validation failure (In-Memory OLTP)
                        case 41839: // Transaction exceeded the maximum number of commit dependencies
                        case 49918: // Cannot process request (Azure SQL)
                        case 49919: // Too many create/update requests in progress (Azure SQL)
                        case 49920: // Too many operations in progress (Azure SQL)
                            return true;
                    }
                }

                // A SqlException with no listed number stops the search; its inner exceptions are
                // not checked.
                return false;
            }

            if (ex is TimeoutException)
            {
                return true;
            }

            return IsAnyRetryableException(ex.InnerException);
        }
    }
}
