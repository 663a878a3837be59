namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Removes an organization's data from an identity database.
/// </summary>
public interface IPartitionDataCleaner
{
    Task CleanPartitionDataAsync(string connectionString, Guid partitionId, string operationId, bool deletePartition, CancellationToken cancellationToken = default);
}
