/*
 * Deletes one partition's rows from a database, table by table. CleanAsync resolves the tables
 * from the EF model and drops the excluded ones. It walks the rest in reverse of the resolved
 * order and hands each table, with its mapped partition column, to the table cleaner. A SQL
 * timeout or deadlock on a table is retried once.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.Platform.Partition.Move.Sql.Interface;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Partition.Move.Sql;

public class SqlDatabaseCleaner : ISqlDatabaseCleaner
{
    private readonly ITableCleaner _tableCleaner;
    private readonly ILogger<SqlDatabaseCleaner> _logger;

    public SqlDatabaseCleaner(ITableCleaner tableCleaner, ILogger<SqlDatabaseCleaner> logger)
    {
        _tableCleaner = tableCleaner;
        _logger = logger;
    }

    public async Task CleanAsync(
        string connectionStringSource,
        string operationId,
        Guid partitionId,
        DbContext dbContext,
        ISet<string> excludedTables,
        IDictionary<string, string> partitionIdColumn,
        CancellationToken cancellationToken)
    {
        // The resolved order is reversed, so tables are cleaned in the opposite order to the one
        // in which SqlDatabaseReplicator copies them. A null excludedTables keeps every table.
        List<TableInfo> tables = (from x in TableOrderResolver.GetTables(dbContext).AsEnumerable().Reverse()
            where excludedTables == null || !excludedTables.Contains(x.FullTableName)
            select x).ToList();
        _logger.LogInformation($"Resolved table orders in dbContext, {tables.Count()} tables to migrate after exluding the tables we ignore.");
        foreach (TableInfo table in tables)
        {
            CleanerParameters parameter = new CleanerParameters
            {
                ConnectionStringSource = connectionStringSource,
                Table = table,
                OperationId = operationId,
                PartitionId = partitionId,
                PartitionIdColumn = (partitionIdColumn.ContainsKey(table.FullTableName) ? partitionIdColumn[table.FullTableName] : null),
                SqlCommandTimeoutInSeconds = 120
            };
            // Polly's RetryAsync() with no count retries once. It handles only SqlException number
            // -2 (client timeout) and 1205 (deadlock victim). Any other error, or a second
            // failure, propagates and leaves the remaining tables uncleaned.
            await Policy.Handle((SqlException ex) => ex.Number == -2 || ex.Number == 1205).RetryAsync().ExecuteAsync(async delegate
            {
                await _tableCleaner.CleanAsync(parameter, cancellationToken);
            });
        }
    }
}
