using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services;

/// <summary>
/// The connector's form: read, update and delete its configuration (ServiceNowConfigurationService).
/// </summary>
public interface IServiceNowConfigurationService
{
    Task DeleteConfigurationAsync(Guid connectorId);

    Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

    Task<IEnumerable<FormFieldDto>> UpdateConfigurationAsync(UpdateServiceNowConfiguration configuration);

    Task<string> DecryptPasswordAsync(string encryptedPat);
}
