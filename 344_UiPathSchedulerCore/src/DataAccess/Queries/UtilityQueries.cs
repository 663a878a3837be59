/*
 * Provides two helpers. One wraps sp_getapplock in a query that takes an exclusive named
 * application lock. The other maps date-time column names to the database types read from a
 * table's schema.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.DataAccess.Queries;

internal static class UtilityQueries
{
    /// <summary>
    /// sp_getapplock returns 0 or 1 when the lock is granted and a negative value on timeout,
    /// cancellation, deadlock or error. Selecting it lets the caller read the result as a scalar.
    /// </summary>
    private static readonly string _qAcquireLock = @"
    DECLARE @RETURN_VALUE INT = 0
    EXEC @RETURN_VALUE = sp_getapplock @Resource = @Resource, @LockOwner = @LockOwner, @LockMode = @LockMode, @LockTimeout = @LockTimeout
    SELECT @RETURN_VALUE";

    /// <summary>
    /// With the default owner "Transaction", the lock lasts until the current transaction commits
    /// or rolls back. The default timeout of 30000 ms waits up to 30 seconds.
    /// </summary>
    public static SqlQuery AcquireLockQuery(string resource, int lockTimeoutMilliseconds = 30000, string owner = "Transaction") =>
        new SqlQuery(_qAcquireLock)
            .AddParameter("Resource", resource)
            .AddParameter("LockOwner", owner)
            .AddParameter("LockMode", "Exclusive")
            .AddParameter("LockTimeout", lockTimeoutMilliseconds);


    public static async Task<IDictionary<string, IDbTypeInfo>> DetermineDateTimeColumnTypesAsync(this ISqlQueryExecutor queryExecutor, string tableName, string[] dateTimeColumns, CancellationToken ct = default)
    {

        var result = new Dictionary<string, IDbTypeInfo>();

        // we must determine DATETIME vs DATETIME2 precision for dynamic queries
        var dateTimeColumnTypes = await queryExecutor.GetColumnTypesAsync(new SqlQuery($"SELECT TOP 0 * FROM {tableName}"), ct);

        // DATETIME is used for any requested column absent from the metadata, and for all of them
        // when no metadata came back.
        IDbTypeInfo defaultDateTimeType = new DbTypeInfo() { DbTypeName = "DATETIME", DbType = DbType.DateTime };
        foreach (var dateTimeColumn in dateTimeColumns)
        {
            var dateTimeType = defaultDateTimeType;
            if (dateTimeColumnTypes != null && dateTimeColumnTypes.TryGetValue(dateTimeColumn, out var type))
            {
                dateTimeType = type;
            }

            // A name repeated in dateTimeColumns overwrites the same key, so each column appears
            // once in the result.
            result[dateTimeColumn] = dateTimeType;
        }

        return result;
    }
}
