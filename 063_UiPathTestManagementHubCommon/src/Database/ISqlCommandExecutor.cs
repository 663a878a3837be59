namespace UiPath.TestManagementHub.Common.Database;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

public interface ISqlCommandExecutor
{
    /// <summary>
    /// Executes raw SQL as a Reader return type.
    /// </summary>
    /// <returns>Returns the transformed data, after calling the <paramref name="parser"/>.</returns>
    Task<object> ExecuteReader(string sql, IDictionary<string, object> sqlParameters, Func<DbDataReader, Task<object>> parser, CancellationToken ct = default, TransactionOption transaction = TransactionOption.None);

    /// <summary>
    /// Executes raw SQL.
    /// </summary>
    /// <returns>In case of Update and Delete the number of rows affected.</returns>
    Task<int> ExecuteNonQuery(string sql, IDictionary<string, object> sqlParameters, CancellationToken ct = default, TransactionOption transaction = TransactionOption.None);
}
