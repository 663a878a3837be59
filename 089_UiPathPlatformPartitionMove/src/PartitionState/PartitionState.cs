/*
 * String values for a partition's state, as stored in PartitionMoveStatus.PartitionState.
 */
namespace UiPath.Platform.Partition.Move.PartitionState;

public static class PartitionState
{
    public const string Active = "Active";
    public const string Maintenance = "Maintenance";
    public const string Moved = "Moved";

    public const string Deleted = "Deleted";
}
