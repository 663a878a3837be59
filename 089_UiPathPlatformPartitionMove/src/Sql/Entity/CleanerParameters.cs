/*
 * Carries what deleting one partition's rows from a source table needs: the connection, the table,
 * the partition id column and value, and the command timeout.
 */
using System;

namespace UiPath.Platform.Partition.Move.Sql.Entity
{
    public class CleanerParameters
    {
        public string? ConnectionStringSource { get; set; }
        public TableInfo? Table { get; set; }
        public string? PartitionIdColumn { get; set; }
        public string? OperationId { get; set; }
        public Guid PartitionId { get; set; }
        public int SqlCommandTimeoutInSeconds { get; set; }
    }
}
