using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Service for managing connection secrets.
    /// </summary>
    public interface IJiraConnectionSecretService
    {
        /// <summary>
        /// Gets the secret assigned to the connection. If userid is not set returns the app owner secret.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.SecretNotFoundException">Thrown when a secret is not found.</exception>
        Task<JiraConnectionSecretDto> GetAsync(Guid connectionId, Guid? userId = null);

        /// <summary>
        /// Creates/Updates a secret for a connection.
        /// </summary>
        /// <param name="createOrUpdateJCS"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.SecretNotFoundException">Thrown when a secret is not found.</exception>
        Task<JiraConnectionSecretDto> CreateOrUpdateAsync(CreateOrUpdateJiraConnectionSecret createOrUpdateJCS);
    }
}
