/*
 * Clears the stored watermarks of one partition on the target database. CleanAsync opens one
 * connection and runs the watermark delete for the Guid, long and string watermark tables in turn,
 * all in the model's default schema. A failure stops the remaining deletes and is logged and
 * rethrown.
 */
using System;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Interface;

namespace UiPath.Platform.Partition.Move.Sql
{
    public class WatermarkCleaner : IWatermarkCleaner
    {
        private readonly ILogger<WatermarkCleaner> _logger;

        public WatermarkCleaner(ILogger<WatermarkCleaner> logger)
        {
            _logger = logger;
        }

        public async Task CleanAsync(string connectionStringTarget, Guid partitionId, DbContext dbContext, CancellationToken cancellationToken)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionStringTarget))
                {
                    await connection.OpenAsync(cancellationToken);
                    // Unlike the per-table delete in TableReplicator, this binds only @partitionId
                    // and no @tableName.
                    await this.DeleteWatermark<Guid>(connection, dbContext.Model.GetDefaultSchema()!, partitionId, cancellationToken);
                    await this.DeleteWatermark<long>(connection, dbContext.Model.GetDefaultSchema()!, partitionId, cancellationToken);
                    await this.DeleteWatermark<String>(connection, dbContext.Model.GetDefaultSchema()!, partitionId, cancellationToken);
                    _logger.LogInformation($"Deleted watermark of {partitionId}");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Failed to delete watermark of {partitionId}", ex);
                throw;
            }
        }

        /// <summary>
        /// Runs on the caller's open connection, so the three deletes share one session.
        /// </summary>
        private async Task DeleteWatermark<T>(SqlConnection connection, string schema, Guid partitionId, CancellationToken cancellationToken)
        {
            using (SqlCommand command = new SqlCommand(
                SqlStatementGenerator.DeleteWatermarkSql<T>(schema),
                connection))
            {
                command.Parameters.AddWithValue("@partitionId", partitionId);
                command.CommandTimeout = 120; // 2 minutes, it could take longer than the default 30 seconds
                await command.ExecuteNonQueryAsync(cancellationToken);
            }
        }
    }
}
