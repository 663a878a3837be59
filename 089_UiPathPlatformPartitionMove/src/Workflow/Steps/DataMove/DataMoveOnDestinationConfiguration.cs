/*
 * Options bound for the data-move activity and read once when it is built;
 * DatabaseConnectionString names the destination, not the source.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.DataMove;

public class DataMoveOnDestinationConfiguration
{
    public string PropertiesApiEncryptionKey { get; set; }
    public string DatabaseConnectionString { get; set; }
    public int BatchSize { get; set; }
    public HashSet<string> ExcludedTables { get; set; }
    public Dictionary<string, IList<string>> ExcludedColumns { get; set; }
    public Dictionary<string, string> PartitionIdColumns { get; set; }
}
