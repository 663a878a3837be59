using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Azure DevOps connections (AzureDevOpsConnectionService); the token checks back the webhook calls.
/// </summary>
public interface IAzureDevOpsConnectionService : IConnectionService<AzureDevOpsConnectionDto, CreateAzureDevOpsConnection>
{
    Task<bool> CheckTestCaseCapabilityByTokenAsync(string token);

    Task<bool> CheckRequirementCapabilityByTokenAsync(string token);

    Task<IEnumerable<AzureDevOpsConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId);

    Task<IEnumerable<AzureDevOpsConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId);
}
