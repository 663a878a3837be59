using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Partition.Move.PartitionState;

/// <summary>
/// Keeps the move state of each partition in the PartitionMoveStatus table of the service's own
/// context, one row per partition.
/// </summary>
public class PartitionStateRepository<TDbContext> : IPartitionStateRepository
    where TDbContext : DbContext, IPartitionMoveDbContext
{
    protected readonly TDbContext DbContext;

    public PartitionStateRepository(TDbContext dbContext)
    {
        DbContext = dbContext;
    }

    public async Task MarkStateAsync(Guid partitionId, string partitionState, CancellationToken ct = default)
    {
        var status = await GetPartitionMoveStatusAsync(partitionId, ct);
        if (status == null)
        {
            status = new PartitionMoveStatus { PartitionId = partitionId };
            DbContext.PartitionMoveStatus.Add(status);
        }

        status.PartitionState = partitionState;
        status.UpdatedAt = DateTime.UtcNow;
        await DbContext.SaveChangesAsync(ct);
    }

    public async Task<string> GetStateAsync(Guid partitionId, CancellationToken ct = default)
        => (await GetPartitionMoveStatusAsync(partitionId, ct))?.PartitionState;

    public Task<PartitionMoveStatus> GetPartitionMoveStatusAsync(Guid partitionId, CancellationToken ct = default)
        => DbContext.PartitionMoveStatus.FirstOrDefaultAsync(s => s.PartitionId == partitionId, ct);

    public Task<IEnumerable<string>> GetAppliedMigrationsAsync(CancellationToken ct = default)
        => DbContext.Database.GetAppliedMigrationsAsync(ct);

    public async Task CleanStateAsync(Guid partitionId, CancellationToken ct = default)
    {
        var status = await GetPartitionMoveStatusAsync(partitionId, ct);
        if (status != null)
        {
            DbContext.PartitionMoveStatus.Remove(status);
            await DbContext.SaveChangesAsync(ct);
        }
    }

    /// <summary>
    /// The move keeps no rules of its own about a service's partition data; a service that has
    /// such rules overrides this.
    /// </summary>
    public virtual Task ValidatePartitionDataAsync(Guid partitionId, CancellationToken ct = default)
        => Task.CompletedTask;
}
