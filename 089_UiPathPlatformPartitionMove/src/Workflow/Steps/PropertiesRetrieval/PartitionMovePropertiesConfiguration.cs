/*
 * Options holding a Base64 AES key and the connection string that PartitionMovePropertiesService
 * returns in encrypted form.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.PropertiesRetrieval;

public class PartitionMovePropertiesConfiguration
{
    public string EncryptionKey { get; set; }
    public string DatabaseConnectionString { get; set; }
}
