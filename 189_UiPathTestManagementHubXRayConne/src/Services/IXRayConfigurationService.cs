/*
 * Contract for reading, creating-or-updating and deleting a connector's configuration as form
 * fields, keyed by connector id. XRayConnectorControllerBase sends both create and update requests
 * to CreateOrUpdateConfigurationAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.XRay.Connector.Services
{
    public interface IXRayConfigurationService
    {
        Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

        Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateXRayConfiguration configuration);

        Task DeleteConfigurationAsync(Guid connectorId);
    }
}
