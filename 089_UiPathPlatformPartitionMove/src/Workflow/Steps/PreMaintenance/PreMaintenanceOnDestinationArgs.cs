/*
 * Extends the base workflow arguments with scale unit ids, a checksum and peer properties.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;

public class PreMaintenanceOnDestinationArgs : BaseArgs
{
    public string SourceScaleUnitId { get; set; }

    public string DestinationScaleUnitId { get; set; }

    public string CompatibilityChecksum { get; set; }
    
    /// <summary>
    /// The pre-maintenance activity reads an encrypted "DatabaseConnectionString" entry from this.
    /// </summary>
    public IDictionary<string, string> PeerProperties { get; set; }
}
