using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// Test cases synced from Azure DevOps work items and their automation (AzureDevOpsTestCaseService).
/// </summary>
public interface IAzureDevOpsTestCaseService : IAzureDevOpsEntityService<AzureDevOpsTestCaseDto>
{
    Task<(AzureDevOpsTestCaseDto, bool AutomationChanged)> UpdateAutomationIdAsync(UpdateAutomationDetails updateAutomationDetails);

    Task<IEnumerable<AzureDevOpsTestCaseDto>> GetTestCasesForConnection(Guid connectionId);

    Task<IEnumerable<AzureDevOpsTestCaseDto>> GetTestCasesForConnectionByTmIds(Guid connectionId, IEnumerable<Guid> tmTestCaseIds);
}
