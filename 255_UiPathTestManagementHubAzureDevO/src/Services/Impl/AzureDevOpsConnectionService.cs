/*
 * Resolves Azure DevOps connector connections either from an access token or from a test
 * management project's capability assignments. Token checks first look up the matching connection
 * id in the connector database, then ask the capability service, through its proxy, whether that
 * connection has the test case or requirement capability. Project lookups work the other way
 * round: the capability service supplies connection ids for the defect or execution capability,
 * and those entities are loaded from the database and mapped to DTOs. Database queries use the
 * current operation's cancellation token.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl;

[UnitOfWork]
public class AzureDevOpsConnectionService :
    BaseConnectionService<AzureDevOpsConnectorDbContext, AzureDevOpsConnectionDto, AzureDevOpsConnectionEntity,
        CreateAzureDevOpsConnection>, IAzureDevOpsConnectionService
{
    private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;
    public AzureDevOpsConnectionService(IDbContextProvider<AzureDevOpsConnectorDbContext> dbContextProvider, IServiceUtilities<AzureDevOpsConnectionService> serviceUtilities, IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy)
        : base(dbContextProvider, serviceUtilities)
    {
        // A missing proxy fails here, at construction, instead of at the first capability check or
        // project lookup.
        _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy ?? throw new ArgumentNullException(nameof(connectorCapabilityServiceProxy));
    }

    public async Task<bool> CheckTestCaseCapabilityByTokenAsync(string token)
    {
        var connectionId = await GetConnectionIdByToken(token);
        if (connectionId == null)
        {
            // An unknown token returns false without calling the capability service at all.
            return false;
        }
        return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.TestCase);
    }

    public async Task<bool> CheckRequirementCapabilityByTokenAsync(string token)
    {
        var connectionId = await GetConnectionIdByToken(token);
        if (connectionId == null)
        {
            return false;
        }
        return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.Requirement);
    }

    /// <summary>
    /// The cast to Guid? makes FirstOrDefaultAsync return null when no connection has this token,
    /// rather than Guid.Empty. If several connections share the token, the first row the database
    /// returns is used.
    /// </summary>
    private async Task<Guid?> GetConnectionIdByToken(string token)
    {
        return await GetDbContext().Connections
            .Where(x => x.Token == token)
            .Select(x => (Guid?)x.Id)
            .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<AzureDevOpsConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId)
    {
        // ToList materializes the ids once, so HandleCapableConnections can test for emptiness and
        // then reuse the same list in its query.
        var defectConnectionIds = (await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, "AzureDevOps")).ToList();

        return await HandleCapableConnections(defectConnectionIds);
    }

    public async Task<IEnumerable<AzureDevOpsConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId)
    {
        var executionConnectionIds = (await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Execution, tmProjectId, "AzureDevOps")).ToList();

        return await HandleCapableConnections(executionConnectionIds);
    }

    private async Task<IEnumerable<AzureDevOpsConnectionDto>> HandleCapableConnections(List<Guid> capableConnectionIds)
    {
        // Returning early on an empty list skips the database round trip. Callers get an empty
        // sequence, never null.
        if (!capableConnectionIds.Any())
        {
            return Enumerable.Empty<AzureDevOpsConnectionDto>();
        }

        var defectAzureDevOpsConnections = await GetAzureDevOpsConnectionEntitiesByIdsAsync(capableConnectionIds);
        
        // The result follows the order of the database rows, not the order of the capability
        // service's ids.
        return _mapper.Map<IEnumerable<AzureDevOpsConnectionDto>>(defectAzureDevOpsConnections);
    }

    private async Task<IEnumerable<AzureDevOpsConnectionEntity>> GetAzureDevOpsConnectionEntitiesByIdsAsync(IEnumerable<Guid> ids)
    {
        // EF Core translates ids.Contains into an IN list. Any id with no row in the connector
        // database is dropped, so the result can be shorter than the input.
        return await GetDbContext().Connections
            .Where(c => ids.Contains(c.Id))
            .ToListAsync(_operationContextAccessor.CancellationToken);
    }
}
