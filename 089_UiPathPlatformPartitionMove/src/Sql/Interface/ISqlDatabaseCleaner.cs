/*
 * Contract for removing a partition's rows from the source database, skipping excluded tables.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Partition.Move.Sql.Interface;

public interface ISqlDatabaseCleaner
{
    /// <summary>
    /// partitionIdColumn maps a table name to the column that holds the partition id.
    /// </summary>
    Task CleanAsync(
        string connectionStringSource,
        string operationId,
        Guid partitionId,
        DbContext dbContext,
        ISet<string> excludedTables,
        IDictionary<string, string> partitionIdColumn,
        System.Threading.CancellationToken cancellationToken);
}
