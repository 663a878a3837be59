/*
 * Names of the property keys for connection strings and a feed encryption key; each value equals
 * its constant's identifier through nameof.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.PropertiesRetrieval;

public static class PartitionMovePropertyKeys
{
    public const string DatabaseConnectionString = nameof(DatabaseConnectionString);
    public const string AzureStorageConnectionString = nameof(AzureStorageConnectionString);
    public const string CustomFeedEncryptionKey = nameof(CustomFeedEncryptionKey);
}
