using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Service used to store and manage mappings between qTest requirements and TM requirements
    /// </summary>
    public interface IQtestRequirementService
    {
        /// <summary>
        /// Gets a requirement by the id of the TM requirement
        /// </summary>
        /// <param name="tmRequirementId">The id of the TM requirement</param>
        /// <returns>The qTest Requirement</returns>
        Task<QtestRequirementDto> GetQtestRequirementByTmRequirementIdAsync(Guid tmRequirementId);

        /// <summary>
        /// Gets a list of requirements by the ids of the TM requirements
        /// </summary>
        /// <param name="tmRequirementIds">The List of the ids of the TM requirements</param>
        /// <returns>The List of qTest Requirements</returns>
        Task<IEnumerable<QtestRequirementDto>> GetQtestRequirementsByTmRequirementIdsAsync(IEnumerable<Guid> tmRequirementIds);

        /// <summary>
        /// Create a qTest requirement base its mapping in TM
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="requirement">The data of the Requirement</param>
        /// <returns>The qTest Requirement</returns>
        Task<QtestRequirementDto> CreateQtestRequirementAsync(string connectionToken, RequirementDto requirement);

        /// <summary>
        /// Creates or Updates a qTest requirement base its mapping in TM
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="requirement">The data of the Requirement</param>
        /// <returns>The qTest Requirement</returns>
        Task<QtestRequirementDto> CreateOrUpdateQtestRequirementAsync(string connectionToken, RequirementDto requirement);

        /// <summary>
        /// Sync a qTest requirement base its mapping in TM
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="qtestProjectId">The id of the qTest project</param>
        /// <param name="qtestRequirementId">The id of the qTest requirement</param>
        Task SyncQtestRequirementAsync(string connectionToken, int qtestProjectId, int qtestRequirementId);

        /// <summary>
        /// Delete a qTest requirement base its qTest context
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="qtestProjectId">The id of the qTest project</param>
        /// <param name="qtestRequirementId">The id of the qTest requirement</param>
        Task DeleteQtestRequirementAsync(string connectionToken, int qtestProjectId, int qtestRequirementId);

        /// <summary>
        /// Delete a qTest requirement mapping by its id
        /// </summary>
        /// <param name="id">The id of the mapping</param>
        Task DeleteQtestRequirementAsync(Guid id);

        /// <summary>
        /// Delete all qTest requirements included in a connection
        /// </summary>
        /// <param name="connectionId">The id of the connection</param>
        Task DeleteByConnectionIdAsync(Guid connectionId);

        /// <summary>
        /// Updates the TM requirement id from a qTest requirement
        /// </summary>
        /// <param name="qtestConnectorRequirementId">The connector id of the qTest requirement</param>
        /// <param name="tmRequirementId">The new TM requirement id to be assigned</param>
        Task<QtestRequirementDto> UpdateTmRequirementIdAsync(Guid qtestConnectorRequirementId, Guid tmRequirementId);
    }
}
