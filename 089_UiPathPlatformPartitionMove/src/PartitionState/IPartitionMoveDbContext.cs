/*
 * Exposes the partition move status table to code that depends only on this interface.
 */
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Partition.Move.PartitionState;

public interface IPartitionMoveDbContext
{
    DbSet<PartitionMoveStatus> PartitionMoveStatus { get; set; }
}
