/*
 * Options for the delete activity; DatabaseConnectionString here points at the database being
 * cleaned.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.Delete;

public class DeleteOnSourceConfiguration
{
    public string DatabaseConnectionString { get; set; }
    public HashSet<string> ExcludedTables { get; set; }
    public Dictionary<string, string> PartitionIdColumns { get; set; }
}
