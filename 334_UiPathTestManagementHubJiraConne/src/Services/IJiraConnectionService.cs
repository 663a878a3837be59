using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Service for interacting with connection entitites.
    /// </summary>
    public interface IJiraConnectionService : IConnectionService<JiraConnectionDto, CreateJiraConnection>, ITokenCheckService
    {
        /// <summary>
        /// Gets all jira connections with a mapping to the defect io config.
        /// </summary>
        /// <param name="connectorType">The connector type.</param>
        /// <param name="tmProjectId">The test manager project id.</param>
        /// <returns></returns>
        Task<IEnumerable<JiraConnectionDto>> GetDefectConnectionsByProjectIdAsync(string connectorType, Guid tmProjectId);

        /// <summary>
        /// Check if the connector supports requirements
        /// </summary>
        /// <param name="token">The connection token</param>
        /// <returns></returns>
        Task<bool> CheckRequirementCapabilityByTokenAsync(string token);

        /// <summary>
        /// Gets all connections with a secret even if it has default encryption
        /// </summary>
        /// <remarks>
        /// Use this only in a migration manager and maintenance purpose
        /// </remarks>
        /// <returns></returns>
        Task<IEnumerable<JiraConnectionDto>> GetAllConfigurationsWithDefaultEncryptionAsync();

        /// <summary>
        /// Stores the password in an encrypted format
        /// </summary>
        /// <param name="updatePassword">Payload</param>
        /// <returns></returns>
        Task<JiraConnectionDto> UpdatePasswordAsync(UpdatePassword updatePassword);
    }
}
