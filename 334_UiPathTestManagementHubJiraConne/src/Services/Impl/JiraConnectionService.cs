/*
 * Serves Jira connector connections from the Jira connector database and maps the stored rows to
 * DTOs. Questions about what a connection can do go to a separate capability service reached
 * through a proxy. A requirement check works outward: a token is resolved to a local connection
 * id, then the capability service is asked about it. A defect listing works inward: the capability
 * service supplies connection ids, then the matching local rows are loaded. Password updates run
 * inside a transaction unit of work.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Jira.Connector.Domain;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;
using UiPath.TestManagementHub.Jira.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Jira.Connector.Services.Impl;

[UnitOfWork]
public class JiraConnectionService : BaseConnectionService<JiraConnectorDbContext, JiraConnectionDto, JiraConnectionEntity, CreateJiraConnection>, IJiraConnectionService
{
    private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;

    public JiraConnectionService(IDbContextProvider<JiraConnectorDbContext> dbContextProvider, IServiceUtilities<JiraConnectionService> serviceUtilities, IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy)
        : base(dbContextProvider, serviceUtilities)
    {
         // A missing proxy fails here at construction instead of on the first capability call.
         _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy ?? throw new ArgumentNullException(nameof(connectorCapabilityServiceProxy));
    }

    public async Task<bool> CheckRequirementCapabilityByTokenAsync(string token)
    {
        var connectionId = await GetConnectionIdByTokenAsync(token);
        // An unknown token answers false without calling the capability service.
        if (connectionId is null)
        {
            return false;
        }

        return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.Requirement);
    }

    public async Task<IEnumerable<JiraConnectionDto>> GetDefectConnectionsByProjectIdAsync(string connectorType, Guid tmProjectId)
    {
        var defectConnectionIds = await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, connectorType);
        // An empty id set returns early, with no database query.
        if (!defectConnectionIds.Any())
        {
            return Enumerable.Empty<JiraConnectionDto>();
        }

        var defectJiraConnections = await GetJiraConnectionEntityByIdsAsync(defectConnectionIds);

        return _mapper.Map<IEnumerable<JiraConnectionDto>>(defectJiraConnections);
    }
    
    /// <summary>
    /// Selects only connections whose EncryptionType is Legacy.
    /// </summary>
    public async Task<IEnumerable<JiraConnectionDto>> GetAllConfigurationsWithDefaultEncryptionAsync()
    {
        var entities = await GetDbContext()
            .Connections
            .Where(c => c.EncryptionType == EncryptionType.Legacy)
            .ToListAsync(_operationContextAccessor.CancellationToken);

        return _mapper.Map<IEnumerable<JiraConnectionDto>>(entities);
    }
    
    public async Task<JiraConnectionDto?> UpdatePasswordAsync(UpdatePassword updatePassword)
    {
        using var uow = CreateTransactionUow();

        // With throwNotFound false, an unknown id returns null before CompleteAsync is ever
        // reached.
        var entity = await FindEntityByIdAsync(updatePassword.Id, throwNotFound: false);

        if (entity is null)
        {
            return null;
        }
        
        // Copies the command's values onto the loaded entity; the DTO below is built only after
        // CompleteAsync succeeds.
        _mapper.Map(updatePassword, entity);
        
        await uow.CompleteAsync(CancellationToken);
        return _mapper.Map<JiraConnectionDto>(entity);
    }

    /// <summary>
    /// EF Core turns ids.Contains into an SQL IN list. Ids with no row are simply absent from the
    /// result.
    /// </summary>
    private Task<List<JiraConnectionEntity>> GetJiraConnectionEntityByIdsAsync(IEnumerable<Guid> ids) =>
        GetDbContext()
            .Connections
            .Where(c => ids.Contains(c.Id))
            .ToListAsync(_operationContextAccessor.CancellationToken);

    /// <summary>
    /// The cast to Guid? makes no match yield null rather than Guid.Empty. If several rows share a
    /// token, the first returned wins.
    /// </summary>
    private Task<Guid?> GetConnectionIdByTokenAsync(string token) =>
        GetDbContext()
            .Connections
            .Where(x => x.Token == token)
            .Select(x => (Guid?)x.Id)
            .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
}
