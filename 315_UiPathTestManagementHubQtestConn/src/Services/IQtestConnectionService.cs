using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// Service for connections
    /// </summary>
    public interface IQtestConnectionService : IConnectionService<QtestConnectionDto, CreateQtestConnection>,
        ITokenCheckService
    {
        /// <summary>
        /// Gets list of execution connections for TM project given
        /// </summary>
        Task<IEnumerable<QtestConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId);

        /// <summary>
        /// Gets list of defect connections for TM project given
        /// </summary>
        Task<IEnumerable<QtestConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId);

        /// <summary>
        /// Checks if a token can use requirement capability
        /// </summary>
        Task<bool> CheckRequirementCapabilityByTokenAsync(string token);

        /// <summary>
        /// Checks if a token can use test case capability
        /// </summary>
        Task<bool> CheckTestCaseCapabilityByTokenAsync(string token);

        /// <summary>
        /// Return QtestConnectionDto for given connection ID
        /// </summary>
        Task<QtestConnectionDto> GetQtestConnectionAsync(Guid id);

        /// <summary>
        /// Return the entity of the connection with the specified token.
        /// </summary>
        /// <param name="throwNotFound">Identify if a NotFoundException should be thrown in case the connection was not found</param>
        Task<QtestConnectionEntity> GetQtestConnectionEntityByTokenAsync(string token, bool throwNotFound = true);
    }
}
