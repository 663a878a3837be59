namespace UiPath.Platform.Partition.Move.Workflow.Dto;

/// <summary>
/// Callback body of the delete on source.
/// </summary>
public class DeleteResponse
{
    public string Status { get; set; }

    public bool Success { get; set; }
}
