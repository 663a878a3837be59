using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// This service is used in the control plane.
    /// </summary>
    public interface IQtestConfigurationService
    {
        /// <summary>
        /// Delete the configuration for a connector.
        /// </summary>
        Task DeleteConfigurationAsync(Guid connectorId);

        /// <summary>
        /// Get the configuration of a connector.
        /// </summary>
        Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

        /// <summary>
        /// Create/update a configuration.
        /// </summary>
        Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateQtestConfiguration configuration);

        /// <summary>
        /// Get the qTest connection entity by id.
        /// </summary>
        /// <param name="id">The id of the connection.</param>
        /// <param name="throwErrorIfNotFound">Identifies if a NotFoundException should be thrown if the connection was not found.</param>
        Task<QtestConnectionEntity> GetConnectionEntityByIdAsync(Guid id, bool throwErrorIfNotFound = true);

        /// <summary>
        /// Fetches the field types from qTest using what the command carries. Unlike the other
        /// members, it takes no connector id. It returns a Task even though its name has no Async
        /// suffix, so callers must await it like the rest.
        /// </summary>
        Task<QtestFieldTypesDto> GetQtestFieldTypes(FetchFieldTypesFromQtest fetchFieldTypes);
    }
}
