/*
 * Contract for reading, setting and clearing a partition's stored state string, fetching its full
 * status row, listing applied migrations and validating partition data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Platform.Partition.Move.PartitionState;

public interface IPartitionStateRepository
{
    /// <summary>
    /// States are plain strings; the PartitionState constants supply the known values.
    /// </summary>
    Task MarkStateAsync(System.Guid partitionId, string partitionState, CancellationToken ct = default);

    Task<string> GetStateAsync(System.Guid partitionId, System.Threading.CancellationToken ct = default);

    Task<PartitionMoveStatus> GetPartitionMoveStatusAsync(System.Guid partitionId, System.Threading.CancellationToken ct = default);

    Task<IEnumerable<string>> GetAppliedMigrationsAsync(System.Threading.CancellationToken ct = default);

    Task CleanStateAsync(System.Guid partitionId, CancellationToken ct = default);

    Task ValidatePartitionDataAsync(Guid partitionId, CancellationToken ct = default);
}
