/*
 * Redmine connection operations beyond the generic connection and token-check contracts: looking
 * up connections by project or for requirement pulling, fetching one by ID, recording the last
 * poll time, and checking whether a TM project is deleted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Redmine.Connector.Services;

public interface IRedmineConnectionService : IConnectionService<RedmineConnectionDto, CreateRedmineConnection>, ITokenCheckService
{
    public Task<IEnumerable<RedmineConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId);

    public Task<IEnumerable<RedmineConnectionDto>> GetAllForRequirementPullingAsync();

    /// <summary>
    /// The polling handler calls this with a time taken before its queries ran.
    /// </summary>
    public Task UpdateLastSync(Guid id, DateTime lastRequirementsPolling);

    /// <summary>
    /// Returns null when no connection exists; the polling handler treats that as a retryable
    /// failure.
    /// </summary>
    public Task<RedmineConnectionDto?> GetRedmineConnectionAsync(Guid id);
    
    public ValueTask<bool> IsConnectorTmProjectDeleted(Guid tmProjectId);
}
