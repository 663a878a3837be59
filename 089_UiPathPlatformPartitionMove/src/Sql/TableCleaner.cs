/*
 * Runs a partition delete against a source table. CleanAsync finds the partition id column in the
 * table metadata and passes the table name, the column and the partition Guid to DeleteSourceData.
 * DeleteSourceData opens its own connection, runs the statement that SqlStatementGenerator builds
 * for that table and column with the partition bound as @partitionId, and logs the result. Any
 * failure is logged and rethrown to the caller.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.Platform.Partition.Move.Sql.Interface;

namespace UiPath.Platform.Partition.Move.Sql
{
    public class TableCleaner : ITableCleaner
    {
        private readonly ILogger<TableCleaner> _logger;

        public TableCleaner(ILogger<TableCleaner> logger)
        {
            _logger = logger;
        }

        public async Task CleanAsync(CleanerParameters parameters, CancellationToken cancellationToken)
        {
            // The column is matched by exact name. SingleOrDefault throws
            // InvalidOperationException if two columns share that name, and a missing column
            // becomes the ArgumentException below.
            var partitionIdColumnInfo = parameters.Table.Columns.SingleOrDefault(c => c.Name == parameters.PartitionIdColumn);
            if (partitionIdColumnInfo == null)
            {
                throw new ArgumentException($"Table {parameters.Table.Name} does not have a partition id column");
            }

            await DeleteSourceData(parameters.ConnectionStringSource, parameters.Table.FullTableName, partitionIdColumnInfo, parameters.PartitionId, parameters.SqlCommandTimeoutInSeconds, cancellationToken);
        }

        private async Task DeleteSourceData(string connectionString, string fullTableName, ColumnInfo partionIdColumn, Guid partitionId, int sqlCommandTimeoutInSeconds, CancellationToken cancellationToken)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync(cancellationToken);

                    using (var deleteCommand = new SqlCommand(SqlStatementGenerator.DeleteSourceDataSql(fullTableName, partionIdColumn.Name), connection))
                    {
                        // The bound value follows the column's store type text. A uniqueidentifier
                        // column gets the Guid itself. Any type starting with nvarchar, such as
                        // nvarchar(36) or nvarchar(max), gets the Guid's hyphenated string form.
                        // For any other type, no @partitionId parameter is added.
                        if (partionIdColumn.Type.SqlType == "uniqueidentifier")
                        {
                            deleteCommand.Parameters.AddWithValue("@partitionId", partitionId);
                        }
                        else if (partionIdColumn.Type.SqlType.StartsWith("nvarchar"))
                        {
                            deleteCommand.Parameters.AddWithValue("@partitionId", partitionId.ToString());
                        }

                        // Set before execution so that deletes on large partitions are not limited
                        // by the default 30-second timeout.
                        deleteCommand.CommandTimeout = sqlCommandTimeoutInSeconds;

                        await deleteCommand.ExecuteNonQueryAsync(cancellationToken);
                        _logger.LogInformation($"{fullTableName} Deleted source data of {partitionId}");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"{fullTableName} Failed to delete source data of {partitionId}", ex);
                // Rethrown after logging so the caller receives the original exception and stack.
                throw;
            }
        }
    }
}
