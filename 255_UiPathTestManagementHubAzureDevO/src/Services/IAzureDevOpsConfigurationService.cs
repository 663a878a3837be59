using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services;

/// <summary>
/// The settings form of a connection and its stored personal access token
/// (AzureDevOpsConfigurationService).
/// </summary>
public interface IAzureDevOpsConfigurationService
{
    Task DeleteConfigurationAsync(Guid connectorId);

    Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

    Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(Guid connectorId, UpdateAzureDevOpsConfiguration configuration);

    Task<string> DecryptPatAsync(string encryptedPat);
}
