using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;

namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Service for defining actions on the requirement entity.
    /// </summary>
    public interface IJiraRequirementService
    {
        /// <summary>
        /// Gets a jira requirement by a tmrequirement Id.
        /// </summary>
        /// <param name="tmRequirementId"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.RequirementException">Is thrown when the requirement is not found in the database.</exception>
        Task<JiraRequirementDto> GetJiraRequirementByTmRequirementIdAsync(Guid tmRequirementId);
        
        /// <summary>
        /// Gets the requirements by the test manager requirement ids provided.
        /// </summary>
        /// <param name="tmRequirementIds"></param>
        /// <returns></returns>
        Task<IEnumerable<JiraRequirementDto>> GetJiraRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds);

        /// <summary>
        /// Updates the test manager id on an already existing jira requirement.
        /// </summary>
        /// <param name="jiraConnectorRequirementId"></param>
        /// <param name="tmRequirementId"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.RequirementException">Is thrown when the requirement is not found in the database.</exception>
        Task<JiraRequirementDto> UpdateTmRequirementIdAsync(Guid jiraConnectorRequirementId, Guid tmRequirementId);

        /// <summary>
        /// Creates Requirements in jira based on a webhook response.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="webhookResponse"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.TokenNotFoundException">Is thrown when the connection and is not found.</exception>
        /// <exception cref="UiPath.TestManagementHub.Common.Exceptions.UserNotFoundException" />
        /// <exception cref="Exceptions.RequirementException">Is thrown when then the requirement is not found in the database.</exception>
        Task<JiraRequirementDto> CreateJiraRequirementAsync(string token, TMHWebhook webhookResponse);


        /// <summary>
        /// Updates requirements in jira based on a webhook response.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="webhookResponse"></param>
        /// <param name="forceCreation"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.TokenNotFoundException">Is thrown when the connection and is not found.</exception>
        /// <exception cref="UiPath.TestManagementHub.Common.Exceptions.UserNotFoundException" />
        /// <exception cref="Exceptions.RequirementException">Is thrown when then the requirement is not found in the database.</exception>
        Task<JiraRequirementDto> UpdateJiraRequirementAsync(string token, TMHWebhook webhookResponse, bool forceCreation = false);

        /// <summary>
        /// Deletes a jira requirement by its id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.RequirementException">This exception is thrown when the requirement is not found.</exception>
        Task DeleteJiraRequirementAsync(Guid id);

        /// <summary>
        /// Deletes jira requirements by the connection id.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        Task DeleteJiraRequirementsByConnectionIdAsync(Guid connectionId);

        /// <summary>
        /// Deletes jira requirements by the webhook response.
        /// </summary>
        /// <param name="token"></param>
        /// <param name="webhookResponse"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.RequirementException">Is thrown when a requirement is not found in the database based on the information in the webhook response.</exception>
        Task DeleteJiraRequirementAsync(string token, TMHWebhook webhookResponse);
    }
}
