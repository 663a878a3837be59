/*
 * Looks up WebHook connections by defect capability and by token. The capability service proxy
 * decides which connections have a capability, and this connector's own database holds the
 * connection rows. A project query first fetches the ids of WebHook connectors with the Defect
 * capability for that project, then loads those rows in one query and maps them to DTOs. A token
 * check works the other way: it resolves the token to a connection id locally, and only then asks
 * the capability service about that id.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Persistence;

namespace UiPath.TestManagementHub.WebHook.Connector.Services.Impl;

[UnitOfWork]
public class WebHookConnectionService : BaseConnectionService<
    WebHookConnectorDbContext,
    WebHookConnectionDto,
    WebHookConnectionEntity,
    CreateWebHookConnection>, IWebHookConnectionService, ITokenCheckService
{
    /// <summary>
    /// Remote capability service; every capability decision in this class goes to it rather than to
    /// local tables.
    /// </summary>
    private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;

    public WebHookConnectionService(IDbContextProvider<WebHookConnectorDbContext> context, 
        IServiceUtilities<WebHookConnectionService> serviceUtilities,
        IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy) 
        : base(context, serviceUtilities)
    {
        _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy;
    }

    public async Task<IEnumerable<WebHookConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId)
    {
        // ToList makes the ids a list, so they can be checked for emptiness and then reused in the
        // database filter.
        var defectConnectionIds = (await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, "WebHook")).ToList();
        return await HandleCapableConnections(defectConnectionIds);
    }

    public async Task<bool> CheckDefectCapabilityByTokenAsync(string token)
    {
        var connectionId = await GetConnectionIdByToken(token);
        // An unknown token yields false without any call to the capability service.
        if (connectionId is null)
        {
            return false;
        }

        return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value,
            CapabilityType.Defect);
    }

    private async Task<Guid?> GetConnectionIdByToken(string token)
    {
        // The cast to Guid? makes a missing token come back as null instead of Guid.Empty. If
        // several connections share a token, FirstOrDefault returns one of them with no ordering
        // applied.
        return await GetDbContext().Connections
            .Where(x=>x.Token == token)
            .Select(x=>(Guid?)x.Id)
            .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
    }

    private async Task<IEnumerable<WebHookConnectionDto>> HandleCapableConnections(List<Guid> capableConnectionIds)
    {
        // An empty id list returns early and skips the database round-trip.
        if (!capableConnectionIds.Any())
        {
            return Enumerable.Empty<WebHookConnectionDto>();
        }

        var webHookConnections = await GetWebHookConnectionEntitiesByIdsAsync(capableConnectionIds);
        var result = _mapper.Map<IEnumerable<WebHookConnectionDto>>(webHookConnections);
        return result;
    }

    private async Task<IEnumerable<WebHookConnectionEntity>> GetWebHookConnectionEntitiesByIdsAsync(IEnumerable<Guid> ids)
    {
        // EF Core translates ids.Contains into an IN filter. Ids with no matching row are dropped,
        // so the result can be shorter than the input list.
        return await GetDbContext().Connections
            .Where(c => ids.Contains(c.Id))
            .ToListAsync(_operationContextAccessor.CancellationToken);
    }
}
