/*
 * Copies one partition's rows from a source database to a target database, table by table, in the
 * order that TableOrderResolver returns. MoveAsync copies every table that is not excluded and
 * then clears the partition's watermarks on the target. PreMaintenanceMoveAsync copies only the
 * named tables and leaves the watermarks in place. PerformMoveAsync, which both share, chooses the
 * key type for each table from its primary key. It calls the generic table replicator with one
 * retry on timeout or deadlock and collects per-table row counts.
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

public class SqlDatabaseReplicator : ISqlDatabaseReplicator
{
    private readonly ITableReplicator _tableReplicator;
    private readonly IWatermarkCleaner _watermarkCleaner;
    private readonly ILogger<SqlDatabaseReplicator> _logger;

    public SqlDatabaseReplicator(ITableReplicator tableReplicator, IWatermarkCleaner watermarkCleaner, ILogger<SqlDatabaseReplicator> logger)
    {
        _tableReplicator = tableReplicator;
        _watermarkCleaner = watermarkCleaner;
        _logger = logger;
    }

    public async Task<IEnumerable<TableStats>> MoveAsync(string connectionStringSource, string connectionStringTarget,
        string operationId, Guid partitionId, int maxRowsPerBatch, DbContext dbContext, ISet<string> excludedTables,
        IDictionary<string, IList<string>> excludedColumns, IDictionary<string, string> partitionIdColumn,
        CancellationToken cancellationToken)
    {
        // The query is lazy, so it is evaluated twice: once by Count in the log line and again by
        // the loop in PerformMoveAsync. A null excludedTables keeps every table.
        IEnumerable<TableInfo> tables = from x in TableOrderResolver.GetTables(dbContext)
            where excludedTables == null || !excludedTables.Contains(x.FullTableName)
            select x;
        _logger.LogInformation($"Resolved table orders in dbContext, {tables.Count()} tables to migrate after excluding the tables we ignore.");
        IEnumerable<TableStats> stats = await PerformMoveAsync(connectionStringSource, connectionStringTarget, operationId, partitionId, maxRowsPerBatch, tables, excludedColumns, partitionIdColumn, cancellationToken);
        // Watermarks are cleared only after every table has copied. If any table throws, the
        // exception skips this step and the target's watermark rows stay.
        await _watermarkCleaner.CleanAsync(connectionStringTarget, partitionId, dbContext, cancellationToken);
        return stats;
    }

    public async Task<IEnumerable<TableStats>> PreMaintenanceMoveAsync(string connectionStringSource,
        string connectionStringTarget, string operationId, Guid partitionId, int maxRowsPerBatch, DbContext dbContext,
        ISet<string> tablesToMove, IDictionary<string, IList<string>> excludedColumns,
        IDictionary<string, string> partitionIdColumn, CancellationToken cancellationToken)
    {
        // Unlike excludedTables in MoveAsync, a null set here is rejected rather than read as all
        // tables. An empty set copies nothing.
        if (tablesToMove == null)
        {
            throw new ArgumentNullException("tablesToMove");
        }
        IEnumerable<TableInfo> tables = from x in TableOrderResolver.GetTables(dbContext)
            where tablesToMove.Contains(x.FullTableName)
            select x;
        _logger.LogInformation($"Resolved table orders in dbContext, {tables.Count()} tables to migrate.");
        return await PerformMoveAsync(connectionStringSource, connectionStringTarget, operationId, partitionId, maxRowsPerBatch, tables, excludedColumns, partitionIdColumn, cancellationToken);
    }

    /// <summary>
    /// Tables are processed one at a time, in the given order. A failure stops the loop, and tables
    /// copied before it stay copied on the target.
    /// </summary>
    private async Task<IEnumerable<TableStats>> PerformMoveAsync(string connectionStringSource, string connectionStringTarget, string operationId, Guid partitionId, int maxRowsPerBatch, IEnumerable<TableInfo> tables, IDictionary<string, IList<string>> excludedColumns, IDictionary<string, string> partitionIdColumn, CancellationToken cancellationToken)
    {
        List<TableStats> stats = new List<TableStats>();
        foreach (TableInfo table in tables)
        {
            IEnumerable<ColumnInfo> keyColumns = from c in table.Columns
                where c.IsPrimaryKey
                select c;
            if (keyColumns == null || !keyColumns.Any())
            {
                // A table without a primary key ends the whole move, because the copy pages
                // through rows by key.
                throw new ArgumentException("Table " + table.FullTableName + " does not have a primary key");
            }
            int rowsCopied = 0;
            ReplicatorParameters parameter = new ReplicatorParameters
            {
                ConnectionStringSource = connectionStringSource,
                ConnectionStringTarget = connectionStringTarget,
                Table = table,
                OperationId = operationId,
                PartitionId = partitionId,
                MaxRowsPerBatch = maxRowsPerBatch,
                ExcludedColumns = (((excludedColumns == null || !excludedColumns.ContainsKey(table.FullTableName)) ? new List<string>() : excludedColumns[table.FullTableName])),
                PartitionIdColumn = (partitionIdColumn.ContainsKey(table.FullTableName) ? partitionIdColumn[table.FullTableName] : null),
                IncludeKeyWhenInsert = false,
                SqlCommandTimeoutInSeconds = 120
            };
            // A composite key, for example (TenantId, Name), is copied as string keys. The
            // generated SQL compares and stores it as CONCAT of the key columns, and the key
            // values are written to the target.
            if (keyColumns.Count() > 1)
            {
                _logger.LogInformation("Table " + table.FullTableName + " has composite key.");
                parameter.IncludeKeyWhenInsert = true;
                // Each branch uses the same policy: one retry on SqlException -2 (timeout) or 1205
                // (deadlock), then the error propagates.
                rowsCopied = await Policy.Handle((SqlException ex) => ex.Number == -2 || ex.Number == 1205).RetryAsync().ExecuteAsync(async () => await _tableReplicator.CopyAsync<string>(parameter, cancellationToken));
            }
            else if (keyColumns.SingleOrDefault().Type.ClrType.Equals(typeof(Guid)))
            {
                _logger.LogInformation("Table " + table.FullTableName + " has primary key of Guid type.");
                parameter.IncludeKeyWhenInsert = true;
                rowsCopied = await Policy.Handle((SqlException ex) => ex.Number == -2 || ex.Number == 1205).RetryAsync().ExecuteAsync(async () => await _tableReplicator.CopyAsync<Guid>(parameter, cancellationToken));
            }
            else if (keyColumns.SingleOrDefault().Type.ClrType.Equals(typeof(int)) || keyColumns.SingleOrDefault().Type.ClrType.Equals(typeof(long)))
            {
                _logger.LogInformation("Table " + table.FullTableName + " has primary key of int/long type.");
                // With IncludeKeyWhenInsert false, GetInsertSql drops the key columns from the
                // INSERT, so the key values are not copied from the source.
                parameter.IncludeKeyWhenInsert = false;
                rowsCopied = await Policy.Handle((SqlException ex) => ex.Number == -2 || ex.Number == 1205).RetryAsync().ExecuteAsync(async () => await _tableReplicator.CopyAsync<int>(parameter, cancellationToken));
            }
            else
            {
                // Only string is left as a supported single-key type. Any other CLR type, for
                // example DateTime, throws before any copy of this table.
                if (!keyColumns.SingleOrDefault().Type.ClrType.Equals(typeof(string)))
                {
                    throw new ArgumentException("Table " + table.FullTableName + " primary key type is not supported");
                }
                _logger.LogInformation("Table " + table.FullTableName + " has primary key of string type.");
                parameter.IncludeKeyWhenInsert = true;
                rowsCopied = await Policy.Handle((SqlException ex) => ex.Number == -2 || ex.Number == 1205).RetryAsync().ExecuteAsync(async () => await _tableReplicator.CopyAsync<string>(parameter, cancellationToken));
            }
            // One entry is added per copied table, in copy order. RowsCopied is the count returned
            // by the replicator.
            stats.Add(new TableStats
            {
                TableName = table.FullTableName,
                RowsCopied = rowsCopied
            });
        }
        return stats;
    }
}
