using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.WebApiCommon.SqlServer;

/// <summary>
/// Runs raw SQL on the connection of the context's database. None joins the context's current
/// transaction, if it has one; any other option runs the command in a unit of work of its own.
/// </summary>
public class SqlCommandExecutor<TContext> : ISqlCommandExecutor
    where TContext : DbContext
{
    private readonly IDbContextProvider<TContext> _dbContextProvider;
    private readonly IUnitOfWorkProvider _unitOfWorkProvider;

    public SqlCommandExecutor(IDbContextProvider<TContext> dbContextProvider, IUnitOfWorkProvider unitOfWorkProvider)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _unitOfWorkProvider = unitOfWorkProvider ?? throw new ArgumentNullException(nameof(unitOfWorkProvider));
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
        using var uow = transaction == TransactionOption.None ? null : _unitOfWorkProvider.Create(transaction);
        var database = _dbContextProvider.GetDbContext().Database;
        await database.OpenConnectionAsync(ct);
        try
        {
            await using var command = database.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            command.Transaction = database.CurrentTransaction?.GetDbTransaction();
            command.AddParameters(sqlParameters);

            var result = await run(command);
            if (uow != null)
            {
                await uow.CompleteAsync(ct);
            }

            return result;
        }
        finally
        {
            await database.CloseConnectionAsync();
        }
    }
}
