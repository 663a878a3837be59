using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Requirements synced from Azure DevOps work items (AzureDevOpsRequirementService).
/// </summary>
public interface IAzureDevOpsRequirementService : IAzureDevOpsEntityService<AzureDevOpsRequirementDto>
{
    Task<IEnumerable<AzureDevOpsRequirementDto>> GetRequirementsByTmIds(IEnumerable<Guid> linkedTmhRequirements);
}
