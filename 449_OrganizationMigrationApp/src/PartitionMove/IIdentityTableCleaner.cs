using Microsoft.EntityFrameworkCore;

namespace UiPath.IdentityServer.PartitionMove;

/// <summary>
/// Deletes one organization's rows from the tables of one identity context.
/// </summary>
public interface IIdentityTableCleaner
{
    Task CleanAsync(string connectionString, Guid partitionId, string operationId, DbContext dbContext, CancellationToken cancellationToken = default);
}
