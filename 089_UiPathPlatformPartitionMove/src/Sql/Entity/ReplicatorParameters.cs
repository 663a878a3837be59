/*
 * Carries what copying one table partition from a source to a target in batches needs: both
 * connections, the table, excluded columns, the partition column and value, the batch size,
 * whether keys are inserted, and the timeout.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Platform.Partition.Move.Sql.Entity
{
    public class ReplicatorParameters
    {
        public string? ConnectionStringSource { get; set; }
        public string? ConnectionStringTarget { get; set; }

        public TableInfo? Table { get; set; }

        public IList<string>? ExcludedColumns { get; set; }

        public string? PartitionIdColumn { get; set; }
        public string? OperationId { get; set; }
        public Guid PartitionId { get; set; }
        public int MaxRowsPerBatch { get; set; }
        public bool IncludeKeyWhenInsert { get; set; }
        public int SqlCommandTimeoutInSeconds { get; set; }
    }
}
