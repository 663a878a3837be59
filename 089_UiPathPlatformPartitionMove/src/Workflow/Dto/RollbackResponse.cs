namespace UiPath.Platform.Partition.Move.Workflow.Dto;

/// <summary>
/// Callback body of the rollback on destination.
/// </summary>
public class RollbackResponse
{
    public string Status { get; set; }

    public bool Success { get; set; }
}
