using System;
using System.Data.SqlClient;

namespace UiPath.Orchestrator.Core.Exceptions
{
    public static class ExceptionExtensions
    {
        private const int UniqueIndexViolation = 2601;
        private const int PrimaryKeyViolation = 2627;

        /// <summary>
        /// Whether the exception, or one in its inner chain, is a duplicate key: the repositories'
        /// uniqueness violation, or SQL Server's unique index (2601) or primary key (2627) error.
        /// </summary>
        public static bool IsDuplicateKeyException(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is UniquenessViolationException)
                {
                    return true;
                }

                if (current is SqlException sqlException)
                {
                    return sqlException.Number == UniqueIndexViolation || sqlException.Number == PrimaryKeyViolation;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether the exception, or one in its inner chain, is a transient database failure worth
        /// another try: a timeout, a deadlock victim, a lock timeout or a lost connection.
        /// </summary>
        public static bool IsAnyRetryableException(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is TimeoutException)
                {
                    return true;
                }

                if (current is SqlException sqlException)
                {
                    foreach (SqlError error in sqlException.Errors)
                    {
                        switch (error.Number)
                        {
                            case -2:    // client timeout
                            case 2:     // network error or timeout
                            case 53:    // server not found or not reachable
                            case 121:   // semaphore timeout
                            case 233:   // connection closed by the server
                            case 1205:  // deadlock victim
                            case 1222:  // lock request timeout
                            case 10053: // transport error
                            case 10054: // connection reset by the server
                            case 10060: // network timeout
                            case 40197: // service busy
                            case 40501: // service busy
                            case 40613: // database unavailable
                                return true;
                        }
                    }

                    return false;
                }
            }

            return false;
        }
    }
}
