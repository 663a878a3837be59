using UiPath.IdentityServer.PartitionMerge.Entities;

namespace DataMigrator.Orchestrator.Service.Component;

/// <summary>
/// Moves organizations' tenants in an orchestrator database: the tenant keys of organizations, and
/// the merge of a source organization's tenant into a target organization.
/// </summary>
public interface IOrchestratorPartitionMigrator
{
    Task RunMergeForOrganizationsAsync(Guid sourceOrganizationId, Guid targetOrganizationId,
        MergeResultDto mergeResult, string connectionString, CancellationToken cancellationToken = default);

    Task<List<Guid>?> GetTenantIdsAsync(List<Guid> organizationsIds,
        string sourceOrchestratorConnectionString, CancellationToken cancellationToken = default);
}
