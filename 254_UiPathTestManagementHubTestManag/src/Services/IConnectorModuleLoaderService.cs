/*
 * Contract for listing loaded connector types and, for a type string, getting its descriptor and
 * default form fields.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface IConnectorModuleLoaderService
{
    IEnumerable<ConnectorTypeDto> GetLoadedConnectorTypes();

    IEnumerable<FormFieldDto> GetConnectorDefaultConfiguration(string type);

    ConnectorTypeDto GetConnectorTypeDtoByType(string type);
}
