/*
 * Options-bound settings for the pre-maintenance activity: the decryption key for the peer
 * properties, the replication batch size, and the table, column and partition-column rules passed
 * to the replicator.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.PreMaintenance;

public class PreMaintenanceOnDestinationConfiguration
{
    public string PropertiesApiEncryptionKey { get; set; }
    
    public string DatabaseConnectionString { get; set; }
    
    public int BatchSize { get; set; }

    public HashSet<string> IncludedTables { get; set; }

    public Dictionary<string, IList<string>> ExcludedColumns { get; set; }
    
    public Dictionary<string, string> PartitionIdColumns { get; set; }
}
