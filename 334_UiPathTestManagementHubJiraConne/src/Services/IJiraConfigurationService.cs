using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Service for configuration actions.
    /// </summary>
    public interface IJiraConfigurationService
    {
        /// <summary>
        /// Gets the configuration for an connector.
        /// </summary>
        /// <param name="connectorId"></param>
        /// <returns></returns>
        Task<IEnumerable<FormFieldDto>> GetConfigurationAsync(Guid connectorId);

        /// <summary>
        /// Creates the configuration for a connector.
        /// </summary>
        /// <param name="connectorId"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.ConfigurationNotFoundException">Is thrown when the configuration is not in the database.</exception>
        Task<IEnumerable<FormFieldDto>> CreateOrUpdateConfigurationAsync(Guid connectorId, CreateOrUpdateJiraConfiguration configuration);

        /// <summary>
        /// Deletes the configuration for an connector.
        /// </summary>
        /// <param name="connectorId"></param>
        /// <exception cref="Exceptions.ConfigurationNotFoundException">Is thrown when the configuration is not in the database.</exception>
        Task DeleteConfigurationAsync(Guid connectorId);
    }
}
