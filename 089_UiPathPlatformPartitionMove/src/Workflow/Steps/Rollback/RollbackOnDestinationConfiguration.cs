/*
 * Options for the destination cleanup: the connection string, a set of excluded table names, and
 * the map passed to the cleaner as partitionIdColumn.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Partition.Move.Workflow.Steps.Rollback;

public class RollbackOnDestinationConfiguration
{
    public string DatabaseConnectionString { get; set; }
    public HashSet<string> ExcludedTables { get; set; }
    public Dictionary<string,string> PartitionIdColumns { get; set; } 
}
