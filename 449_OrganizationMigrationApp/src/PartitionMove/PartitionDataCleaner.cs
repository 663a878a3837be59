using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Cleans the organization's rows from the persisted grants, the configuration store and the
/// application tables, in that order, then deletes the organization's partition row when asked.
/// </summary>
public class PartitionDataCleaner : IPartitionDataCleaner
{
    private readonly PartitionDbContextHelper _partitionDbContextHelper;
    private readonly IIdentityTableCleaner _identityTableCleaner;
    private readonly IUiPathLogger<PartitionDataCleaner> _logger;

    public PartitionDataCleaner(PartitionDbContextHelper partitionDbContextHelper, IIdentityTableCleaner identityTableCleaner, IUiPathLogger<PartitionDataCleaner> logger)
    {
        _partitionDbContextHelper = partitionDbContextHelper;
        _identityTableCleaner = identityTableCleaner;
        _logger = logger;
    }

    public async Task CleanPartitionDataAsync(string connectionString, Guid partitionId, string operationId, bool deletePartition, CancellationToken cancellationToken = default)
    {
        await using (var persistedGrantDbContext = _partitionDbContextHelper.BuildAndGetPersistedGrantDbContext(connectionString))
        {
            await _identityTableCleaner.CleanAsync(connectionString, partitionId, operationId, persistedGrantDbContext, cancellationToken);
        }

        await using (var configurationDbContext = _partitionDbContextHelper.BuildAndGetIdentityServerConfigurationDbContext(connectionString))
        {
            await _identityTableCleaner.CleanAsync(connectionString, partitionId, operationId, configurationDbContext, cancellationToken);
        }

        await using var applicationDbContext = _partitionDbContextHelper.BuildAndGetApplicationDbContext(connectionString);
        await _identityTableCleaner.CleanAsync(connectionString, partitionId, operationId, applicationDbContext, cancellationToken);

        if (deletePartition)
        {
            var deleted = await applicationDbContext.Partitions.Where(x => x.GlobalId == partitionId).ExecuteDeleteAsync(cancellationToken);
            _logger.LogInformation("Deleted {count} partition row(s) of organization {partitionId}.", deleted, partitionId);
        }
    }
}
