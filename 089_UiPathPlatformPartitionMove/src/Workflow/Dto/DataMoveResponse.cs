namespace UiPath.Platform.Partition.Move.Workflow.Dto;

/// <summary>
/// Callback body of the copy steps (pre-maintenance and data move).
/// </summary>
public class DataMoveResponse
{
    public string Status { get; set; }

    public string DataVerificationCheckSum { get; set; }

    public bool Success { get; set; }
}
