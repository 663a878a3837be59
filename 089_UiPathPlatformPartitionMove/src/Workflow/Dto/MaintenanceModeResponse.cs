namespace UiPath.Platform.Partition.Move.Workflow.Dto;

/// <summary>
/// Callback body of the maintenance step, also sent by the fail-fast callbacks with the reason.
/// </summary>
public class MaintenanceModeResponse
{
    public string Status { get; set; }

    public bool Success { get; set; }

    public string Reason { get; set; }
}
