/*
 * Entity row holding one partition's state string and optional update time.
 */
using System;

namespace UiPath.Platform.Partition.Move.PartitionState;

public class PartitionMoveStatus
{
    public Guid PartitionId { get; set; }

    public string PartitionState { get; set; }

    public DateTime? UpdatedAt { get; set; }
}
