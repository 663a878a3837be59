/*
 * Adds the partition move entity mapping to an EF Core model; call it from a context's model
 * configuration.
 */
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Partition.Move.PartitionState;

public static class PartitionMoveModelBuilderExtensions
{
    public static void ConfigurePartitionMoveEntities(this ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<PartitionMoveStatus>(b =>
        {
            // PartitionId is the primary key, so each partition has at most one status row.
            b.HasKey(e => e.PartitionId);
        });
    }
}
