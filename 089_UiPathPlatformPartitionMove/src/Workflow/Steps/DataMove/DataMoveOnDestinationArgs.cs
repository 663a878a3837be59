/*
 * Input shared by all data-move steps; PeerProperties must hold the encrypted source connection
 * string under "DatabaseConnectionString".
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationArgs : BaseArgs
{
    public string SourceScaleUnitId { get; set; }
    public string DestinationScaleUnitId { get; set; }
    public string CompatibilityChecksum { get; set; }
    public IDictionary<string, string> PeerProperties { get; set; }
}
