/*
 * Contract for copying one partition's rows from a source connection string to a target, in
 * batches of at most maxRowsPerBatch rows, and returning per-table statistics.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.Platform.Partition.Move.Sql.Interface;

public interface ISqlDatabaseReplicator
{
    /// <summary>
    /// Full copy: every table in the context except those in excludedTables, with the listed
    /// columns left out of each table.
    /// </summary>
    Task<IEnumerable<TableStats>> MoveAsync(
        string connectionStringSource,
        string connectionStringTarget,
        string operationId,
        Guid partitionId,
        int maxRowsPerBatch,
        DbContext dbContext,
        ISet<string> excludedTables,
        IDictionary<string, IList<string>> excludedColumns,
        IDictionary<string, string> partitionIdColumn,
        System.Threading.CancellationToken cancellationToken);

    /// <summary>
    /// Unlike MoveAsync, this variant copies only the tables in includedTables; the other arguments
    /// have the same meaning.
    /// </summary>
    Task<IEnumerable<TableStats>> PreMaintenanceMoveAsync(
        string connectionStringSource,
        string connectionStringTarget,
        string operationId,
        Guid partitionId,
        int maxRowsPerBatch,
        DbContext dbContext,
        ISet<string> includedTables,
        IDictionary<string, IList<string>> excludedColumns,
        IDictionary<string, string> partitionIdColumn,
        System.Threading.CancellationToken cancellationToken);
}
