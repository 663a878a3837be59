using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.PartitionMove.Extensions;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql;

namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Moves an organization between two identity databases: the application, configuration-store and
/// persisted-grant tables are copied through the partition move library's replicator, then the
/// copy is finalized; a rollback cleans the organization's data from the destination.
/// </summary>
public class PartitionMover
{
    private readonly PartitionDbContextHelper _partitionDbContextHelper;
    private readonly SqlDatabaseReplicator _sqlDatabaseReplicator;
    private readonly IPartitionDataCleaner _partitionDataCleaner;
    private readonly DbReplicationFinalizer _dbReplicationFinalizer;
    private readonly WorkerAppSettings _settings;
    private readonly IUiPathLogger<PartitionMover> _logger;

    public PartitionMover(PartitionDbContextHelper partitionDbContextHelper, SqlDatabaseReplicator sqlDatabaseReplicator,
        IPartitionDataCleaner partitionDataCleaner, DbReplicationFinalizer dbReplicationFinalizer,
        IOptions<WorkerAppSettings> settings, IUiPathLogger<PartitionMover> logger)
    {
        _partitionDbContextHelper = partitionDbContextHelper;
        _sqlDatabaseReplicator = sqlDatabaseReplicator;
        _partitionDataCleaner = partitionDataCleaner;
        _dbReplicationFinalizer = dbReplicationFinalizer;
        _settings = settings.Value;
        _logger = logger;
    }

    /// <summary>
    /// The destination must have every migration that the source has applied, for each of the three
    /// contexts; otherwise the copied rows may not fit its tables.
    /// </summary>
    public async Task CheckDatabasesCompatibleAsync(string sourceConnectionString, string destinationConnectionString)
    {
        _logger.LogInformation("Checking that the source and destination identity databases are compatible...");
        foreach (var build in ContextBuilders())
        {
            await using var source = build(sourceConnectionString);
            await using var destination = build(destinationConnectionString);
            var missing = (await source.Database.GetAppliedMigrationsAsync())
                .Except(await destination.Database.GetAppliedMigrationsAsync())
                .ToList();
            if (missing.Count > 0)
            {
                throw new InvalidOperationException(
                    $"The destination database lacks migrations of {source.GetType().Name} that the source has: {string.Join(", ", missing)}.");
            }
        }

        _logger.LogInformation("The databases are compatible.");
    }

    public async Task RunMigrationForOrganizationAsync(Guid partitionId, string sourceConnectionString, string destinationConnectionString,
        string name, bool migrateMsiToSf, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Moving organization {name} ({partitionId}); host data migration afterwards: {migrateMsiToSf}.", name, partitionId, migrateMsiToSf);
        await using (var source = _partitionDbContextHelper.BuildAndGetApplicationDbContext(sourceConnectionString))
        {
            if (!await source.Partitions.AsNoTracking().AnyAsync(x => x.GlobalId == partitionId, cancellationToken))
            {
                throw new InvalidOperationException($"Organization {partitionId} was not found in the source database.");
            }
        }

        // Parents before children: the application tables hold the partition that the others
        // refer to.
        foreach (var build in ContextBuilders().Reverse())
        {
            await using var dbContext = build(sourceConnectionString);
            var stats = await _sqlDatabaseReplicator.MoveAsync(sourceConnectionString, destinationConnectionString, name, partitionId,
                _settings.MaxRowsPerBatch, dbContext, _settings.GetExcludedTables(), _settings.GetExcludedColumns(),
                _settings.GetPartitionIdColumns(), cancellationToken);
            foreach (var table in stats)
            {
                _logger.LogInformation("Copied {rows} rows of {table}.", table.RowsCopied, table.TableName);
            }
        }

        await _dbReplicationFinalizer.FinalizeAsync(destinationConnectionString, partitionId, cancellationToken);
        _logger.LogInformation("Organization {name} moved.", name);
    }

    public async Task RunRollbackForOrganizationAsync(Guid partitionId, string destinationConnectionString, string name, bool deletePartition,
        CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Rolling back organization {name} ({partitionId}) on the destination database...", name, partitionId);
        await _partitionDataCleaner.CleanPartitionDataAsync(destinationConnectionString, partitionId, name, deletePartition, cancellationToken);
        _logger.LogInformation("Organization {name} rolled back.", name);
    }

    private IEnumerable<Func<string, DbContext>> ContextBuilders()
    {
        yield return _partitionDbContextHelper.BuildAndGetPersistedGrantDbContext;
        yield return _partitionDbContextHelper.BuildAndGetIdentityServerConfigurationDbContext;
        yield return _partitionDbContextHelper.BuildAndGetApplicationDbContext;
    }
}
