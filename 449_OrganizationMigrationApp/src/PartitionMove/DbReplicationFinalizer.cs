using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Ends an organization's copy: checks that its partition arrived in the destination database and
/// logs how many users it holds there.
/// </summary>
public class DbReplicationFinalizer
{
    private readonly PartitionDbContextHelper _partitionDbContextHelper;
    private readonly IUiPathLogger<DbReplicationFinalizer> _logger;

    public DbReplicationFinalizer(PartitionDbContextHelper partitionDbContextHelper, IUiPathLogger<DbReplicationFinalizer> logger)
    {
        _partitionDbContextHelper = partitionDbContextHelper;
        _logger = logger;
    }

    public async Task FinalizeAsync(string destinationConnectionString, Guid partitionId, CancellationToken cancellationToken = default)
    {
        await using var destination = _partitionDbContextHelper.BuildAndGetApplicationDbContext(destinationConnectionString);
        var partition = await destination.Partitions.AsNoTracking().FirstOrDefaultAsync(x => x.GlobalId == partitionId, cancellationToken);
        if (partition == null)
        {
            throw new InvalidOperationException($"Organization {partitionId} was not found in the destination database after the copy.");
        }

        var users = await destination.Users.CountAsync(x => x.MasterPartitionId == partition.Id, cancellationToken);
        _logger.LogInformation("Organization {partitionId} is in the destination database with {users} user(s).", partitionId, users);
    }
}
