/*
 * Combines the generic connection contract, typed on SapConnectionDto and CreateSapConnection,
 * with the token-check contract. It adds SAP lookups, a last-sync timestamp update and a check on
 * whether a linked project is deleted.
 */
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Sap.Connector.Services
{
    public interface ISapConnectionService : IConnectionService<SapConnectionDto, CreateSapConnection>,
        ITokenCheckService
    {
        Task UpdateLastSync(Guid id, DateTime lastRequirementsPolling);
        Task<SapConnectionDto> GetSapConnectionAsync(Guid id);
        Task<IEnumerable<SapConnectionDto>> GetAllForHeatmapDataPullingAsync();
        /// <summary>
        /// Returns a ValueTask, so an implementation can return a result it already has without
        /// allocating a Task.
        /// </summary>
        ValueTask<bool> IsConnectorTmProjectDeleted(Guid tmProjectId);
    }
}
