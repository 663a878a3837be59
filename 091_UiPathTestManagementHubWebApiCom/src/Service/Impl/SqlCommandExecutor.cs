using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.WebApiCommon.SqlServer;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Impl;

/// <summary>
/// Runs raw SQL on the hub's database (the TestManagementHub connection string), on the connection
/// of a unit of work with the given transaction option: None joins the current unit of work.
/// </summary>
public class SqlCommandExecutor : ISqlCommandExecutor
{
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;
    private readonly string _connectionString;

    public SqlCommandExecutor(IUnitOfWorkProvider unitOfWorkProvider, IOptions<DatabaseConfiguration> databaseConfiguration)
    {
        _unitOfWorkProvider = unitOfWorkProvider ?? throw new ArgumentNullException(nameof(unitOfWorkProvider));
        _connectionString = databaseConfiguration?.Value?.ConnectionStrings?.TestManagementHub;
    }

    public Task<object> ExecuteReader(string sql, IDictionary<string, object> sqlParameters, Func<DbDataReader, Task<object>> parser, CancellationToken ct = default, TransactionOption transaction = TransactionOption.None)
        => ExecuteAsync(sql, sqlParameters, transaction, async command =>
        {
            await using var reader = await command.ExecuteReaderAsync(ct);
            return await parser(reader);
        }, ct);

    public Task<int> ExecuteNonQuery(string sql, IDictionary<string, object> sqlParameters, CancellationToken ct = default, TransactionOption transaction = TransactionOption.None)
        => ExecuteAsync(sql, sqlParameters, transaction, command => command.ExecuteNonQueryAsync(ct), ct);

    private async Task<T> ExecuteAsync<T>(string sql, IDictionary<string, object> sqlParameters, TransactionOption transaction, Func<DbCommand, Task<T>> run, CancellationToken ct)
    {
        using var unitOfWork = _unitOfWorkProvider.Create(transaction);
        var connectionData = await unitOfWork.GetDbConnectionDataAsync(_connectionString, ct);
        await using var command = connectionData.Connection.CreateCommand();
        command.CommandText = sql;
        command.Transaction = connectionData.Transaction;
        command.AddParameters(sqlParameters);

        var result = await run(command);
        await unitOfWork.CompleteAsync(ct);
        return result;
    }
}
