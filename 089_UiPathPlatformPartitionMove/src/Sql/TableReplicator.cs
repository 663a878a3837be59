/*
 * Copies one partition of a table from a source database to a target in batches that start from a
 * watermark. CopyAsync checks the metadata, chooses the columns, names a temp table, reads the
 * starting watermark from the target and builds the select and insert statements.
 * CopyTableWithKeyAsync then loops: it reads a batch from the source from the current watermark,
 * bulk-loads it into a session temp table on the target, and runs the insert statement, which
 * returns the next watermark and a row count. Each batch commits in its own target transaction. T
 * is the key type and chooses which watermark table is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.Platform.Partition.Move.Sql.Interface;
using static UiPath.Platform.Partition.Move.Sql.SqlStatementGenerator;

namespace UiPath.Platform.Partition.Move.Sql
{
    public class TableReplicator : ITableReplicator
    {
        private readonly ILogger<TableReplicator> _logger;

        public TableReplicator(ILogger<TableReplicator> logger)
        {
            _logger = logger;
        }

        public async Task<int> CopyAsync<T>(ReplicatorParameters parameters, CancellationToken cancellationToken)
        {
            var keyColumns = parameters.Table.Columns.Where(c => c.IsPrimaryKey);
            if (keyColumns == null)
            {
                throw new ArgumentException($"Table {parameters.Table.Name} does not have a primary key");
            }
            // The column is matched by exact name. SingleOrDefault throws if two columns share
            // that name.
            var partitionIdColumn = parameters.Table.Columns.SingleOrDefault(c => c.Name == parameters.PartitionIdColumn);
            if (partitionIdColumn == null)
            {
                throw new ArgumentException($"Table {parameters.Table.Name} does not have a partition id column");
            }

            // ExcludedColumns must be set, because it is dereferenced here. Columns are compared
            // by exact name and kept in table order, and this list drives the select, the temp
            // table layout, the bulk copy mappings and the insert.
            var selectedColumns = parameters.Table.Columns.Where(c => !parameters.ExcludedColumns!.Contains(c.Name)).ToList();
            // The # prefix makes this a SQL Server local temp table, visible only to the target
            // connection's session. Schema Sales, table Orders and operation id 1a-2b give
            // #tmp_Sales_Orders_1a2b.
            var tmpTableName = $"#tmp_{parameters.Table.Schema}_{parameters.Table.Name}_{parameters.OperationId.Replace("-", "")}";
            // The starting point is read from the target, where the copied rows land.
            var startId = await this.GetWatermarkAsync<T>(parameters.ConnectionStringTarget, parameters.Table, parameters.PartitionId, cancellationToken);
            var sourceSelectSql = GetSelectColumnsSql(parameters.PartitionId, parameters.Table.FullTableName, keyColumns, partitionIdColumn, selectedColumns, parameters.MaxRowsPerBatch);
            var targetInsertSql = GetInsertSql<T>(parameters.PartitionId, parameters.Table.Schema, parameters.Table.FullTableName, keyColumns, selectedColumns, tmpTableName, parameters.IncludeKeyWhenInsert);

            return await this.CopyTableWithKeyAsync<T>(parameters.ConnectionStringSource, parameters.ConnectionStringTarget, parameters.SqlCommandTimeoutInSeconds, parameters.Table, keyColumns, startId, selectedColumns, sourceSelectSql, targetInsertSql, tmpTableName, cancellationToken);
        }

        /// <summary>
        /// The loop ends normally only when a source read returns no rows. Each batch is read with
        /// the watermark returned by the previous batch, so startId moves forward as batches
        /// commit.
        /// </summary>
        public async Task<int> CopyTableWithKeyAsync<T>(string connectionStringSource,
            string connectionStringTarget, int sqlCommandTimeoutInSeconds, TableInfo table, IEnumerable<ColumnInfo> keyColumns,
            T startId, IEnumerable<ColumnInfo> selectedColumns, string sourceSelectSql, string targetInsertSql, string tmpTableName, CancellationToken cancellationToken)
        {
            int rowsCopied = 0;
            // Built once and run at the start of every batch transaction.
            var prepareTmpTableSql = PrepareTmpTableSql(selectedColumns, tmpTableName);
            // SQL type of the key, used to declare @inputWatermark on the insert command.
            var primaryKeySqlType = SqlStatementGenerator.ToSqlType(keyColumns);

            _logger.LogInformation(table.FullTableName + " replication is starting");

            try
            {
                bool noData = false;
                // Both connections stay open for the whole copy. The source reader streams into
                // the target bulk copy, and the temp table exists only as long as the target
                // session does.
                using (SqlConnection connectionSource = new SqlConnection(connectionStringSource))
                using (SqlConnection connectionTarget = new SqlConnection(connectionStringTarget))
                {
                    await connectionSource.OpenAsync(cancellationToken);
                    await connectionTarget.OpenAsync(cancellationToken);
                    while (true)
                    {
                        using (var command = new SqlCommand())
                        {
                            command.CommandText = sourceSelectSql;
                            command.Connection = connectionSource;
                            command.CommandTimeout = sqlCommandTimeoutInSeconds;

                            // The first batch uses the watermark read by CopyAsync; later batches
                            // use the value returned by the previous insert.
                            command.Parameters.AddWithValue("@startId", startId);

                            _logger.LogInformation($"{table.FullTableName} Read data from source table: " + command.CommandText);

                            using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                            {
                                // An empty batch ends replication. This break is the loop's only
                                // normal exit, and rows from earlier batches stay committed.
                                if (!reader.HasRows)
                                {
                                    _logger.LogWarning(table.FullTableName + " No row has been found from the database");
                                    noData = true;
                                    break;
                                }

                                // Temp table preparation, bulk load and insert share one
                                // transaction per batch. A failure rolls back only that batch when
                                // the uncommitted transaction is disposed, and earlier batches
                                // keep their commits.
                                using (IDbTransaction transaction = connectionTarget.BeginTransaction())
                                {
                                    using (SqlCommand tmpTableCommand = new SqlCommand()
                                    {
                                        Connection = connectionTarget,
                                        CommandText = prepareTmpTableSql,
                                        Transaction = (SqlTransaction)transaction
                                    })
                                    {
                                        _logger.LogInformation(table.FullTableName + " Preparing temp table: " + tmpTableCommand.CommandText);
                                        await tmpTableCommand.ExecuteNonQueryAsync(cancellationToken);

                                        // Columns are mapped by name, so their order in the source
                                        // does not matter. EnableStreaming lets the bulk copy pull
                                        // rows from the open reader instead of buffering them.
                                        using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionTarget, SqlBulkCopyOptions.Default, (SqlTransaction)transaction!))
                                        {
                                            foreach (var c in selectedColumns)
                                            {
                                                bulkCopy.ColumnMappings.Add(c.Name, c.Name);
                                            }
                                            bulkCopy.DestinationTableName = tmpTableName;
                                            bulkCopy.EnableStreaming = true;
                                            bulkCopy.BulkCopyTimeout = sqlCommandTimeoutInSeconds;
                                            await bulkCopy.WriteToServerAsync(reader, cancellationToken);
                                            _logger.LogInformation(table.FullTableName + " Bulk inserted rows into temp table");

                                            using (SqlCommand insertCommand = new SqlCommand()
                                            {
                                                Connection = connectionTarget,
                                                CommandText = targetInsertSql,
                                                Transaction = (SqlTransaction)transaction,
                                                CommandTimeout = sqlCommandTimeoutInSeconds
                                            })
                                            {
                                                // Declared with the key's SQL type and sent as NULL.
                                                insertCommand.Parameters.Add("@inputWatermark", primaryKeySqlType);
                                                insertCommand.Parameters[0].Value = DBNull.Value;

                                                _logger.LogInformation("Insert into Destination database: " + insertCommand.CommandText);

                                                using (var result = await insertCommand.ExecuteReaderAsync(cancellationToken))
                                                {
                                                    // The insert statement's first result row carries
                                                    // the new watermark in column 0 and the inserted row
                                                    // count in column 1. If it returns 500 and 200,
                                                    // startId becomes 500 and rowsCopied grows by 200.
                                                    await result.ReadAsync(cancellationToken);
                                                    startId = ConvertTo<T>(result[0]);
                                                    var count = ConvertTo<int>(result[1]);
                                                    rowsCopied += count;
                                                }

                                                // Committed only after the new watermark and count
                                                // have been read.
                                                transaction.Commit();

                                                _logger.LogInformation($"{table.FullTableName} {rowsCopied} rows copied");
                                            }

                                            // Starts the next batch once this batch's reader,
                                            // commands and transaction have been disposed.
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    if (!noData)
                    {
                        _logger.LogInformation($"{table.FullTableName} replication succeeded");
                    }
                    else
                    {
                        _logger.LogWarning($"{table.FullTableName} replication aborted");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown; batches committed before the failure remain on the target.
                _logger.LogError($"{table.FullTableName} replication failed", ex);
                throw;
            }

            return rowsCopied;
        }

        /// <summary>
        /// Creates the watermark table for T in the table's schema if it is missing, then looks up
        /// the row for this partition and bracketed table name. With no row, string keys start from
        /// an empty string and other key types from default(T), such as 0 for long.
        /// </summary>
        public async Task<T?> GetWatermarkAsync<T>(string connectionString, TableInfo table, Guid partitionId, CancellationToken cancellationToken)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                await connection.OpenAsync(cancellationToken);
                using (SqlCommand createWatermarkTableCommand = new SqlCommand(
                    SqlStatementGenerator.CreateWatermarkTableIfNotExistSql<T>(table.Schema),
                    connection))
                {
                    await createWatermarkTableCommand.ExecuteNonQueryAsync(cancellationToken);
                }

                using (SqlCommand getWatermarkCommand = new SqlCommand(
                    SqlStatementGenerator.GetWatermarkSql<T>(table.Schema),
                    connection))
                {
                    getWatermarkCommand.Parameters.AddWithValue("@partitionId", partitionId);
                    getWatermarkCommand.Parameters.AddWithValue("@tableName", table.FullTableName);

                    using (SqlDataReader reader = await getWatermarkCommand.ExecuteReaderAsync(cancellationToken))
                    {
                        if (await reader.ReadAsync(cancellationToken))
                        {
                            // Only the first column of the first row is read.
                            return SqlStatementGenerator.ConvertTo<T>(reader.GetValue(0));
                        }
                        else
                        {
                            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the watermark delete statement for T, bound to this partition and bracketed table
        /// name, on a connection of its own.
        /// </summary>
        public async Task DeleteWatermark<T>(string connectionString, TableInfo table, Guid partitionId, CancellationToken cancellationToken)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                await connection.OpenAsync(cancellationToken);
                using (SqlCommand command = new SqlCommand(
                    SqlStatementGenerator.DeleteWatermarkSql<T>(table.Schema),
                    connection))
                {
                    command.Parameters.AddWithValue("@partitionId", partitionId);
                    command.Parameters.AddWithValue("@tableName", table.FullTableName);

                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
            }
        }
    }
}
