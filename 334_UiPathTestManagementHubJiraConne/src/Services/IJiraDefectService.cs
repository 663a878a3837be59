using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Service for interacting with defect entities in the database.
    /// </summary>
    public interface IJiraDefectService
    {
        /// <summary>
        /// Creates a jira defect in the database.
        /// </summary>
        /// <param name="createJiraDefect"></param>
        /// <returns></returns>
        Task<JiraDefectDto> CreateJiraDefectAsync(CreateJiraDefect createJiraDefect);

        /// <summary>
        /// Updates a defect with the provided information.
        /// </summary>
        /// <param name="updateJiraDefect"></param>
        /// <returns></returns>
        /// <exception cref="Exceptions.DefectNotFoundException">Is thrown when there is no defect in the database with the provided id.</exception>
        Task<JiraDefectDto> UpdateJiraDefectAsync(UpdateJiraDefect updateJiraDefect);

        /// <summary>
        /// Deletes all defects with a certain connection id.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <exception cref="Exceptions.DefectNotFoundException">Is thrown when there are not defects with the provided connection id.</exception>
        Task DeleteJiraDefectsByConnectionIdAsync(Guid connectionId);

        /// <summary>
        /// Creates the defect and requirement links for jira.
        /// </summary>
        /// <param name="createJiraDefectRequirements"></param>
        /// <returns></returns>
        Task<IEnumerable<JiraDefectRequirementDto>> CreateJiraDefectRequirementLinksAsync(CreateJiraDefectRequirements createJiraDefectRequirements);

        /// <summary>
        /// Gets all defect requirements based on the defect id and connection id.
        /// </summary>
        /// <param name="defectId"></param>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        Task<IEnumerable<JiraDefectRequirementDto>> GetJiraDefectRequirementLinksAsync(Guid defectId, Guid connectionId);
    }
}
