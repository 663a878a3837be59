/*
 * Manages XRay connection records stored in XRayConnectorDbContext, adding lookups and a password
 * update on top of the generic connection service it extends. Connections can be read by project,
 * by token or by legacy encryption type. The token-based capability check resolves a connection id
 * first, then hands the decision to the connector capability service proxy. Reads pass the
 * operation context's cancellation token, and entities are mapped to DTOs through AutoMapper.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.ComponentModel.DataAnnotations;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.XRay.Connector.Persistence;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

[UnitOfWork(true, null)]
public class XRayConnectionService(IDbContextProvider<XRayConnectorDbContext> dbContextProvider, IServiceUtilities<XRayConnectionService> serviceUtilities, IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy) : BaseConnectionService<XRayConnectorDbContext, XRayConnectionDto, XRayConnectionEntity, CreateXRayConnection>(dbContextProvider, serviceUtilities), IXRayConnectionService, ITokenCheckService
{
    /// <summary>
    /// A missing proxy fails at construction instead of on the first capability check.
    /// </summary>
    private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy ?? throw new ArgumentNullException(nameof(connectorCapabilityServiceProxy));

    public async Task<bool> CheckTestCaseCapabilityByTokenAsync(string token)
    {
        var connectionId = await GetConnectionIdByTokenAsync(token);
        // An unknown token yields false without calling the capability service.
        if (!connectionId.HasValue)
        {
            return false;
        }

        return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync(connectionId.Value, CapabilityType.TestCase);
    }
    public async Task<IEnumerable<XRayConnectionDto>> GetConnectionsByProjectIdAsync(Guid tmProjectId)
    {
        _logger.LogInformation($"GetConnectionsByProjectIdAsync {tmProjectId}");
        var mapper = _mapper;
        // The filter runs in the database, and a project with no connections maps to an empty
        // sequence.
        var connections = await this.GetDbContext().Connections.Where(x => x.TmProjectId == tmProjectId).ToListAsync(_operationContextAccessor.CancellationToken);
        return mapper.Map<IEnumerable<XRayConnectionDto>>(connections);
    }

    private async Task<Guid?> GetConnectionIdByTokenAsync(string token)
    {
        // Casting to Guid? makes FirstOrDefaultAsync return null on no match instead of
        // Guid.Empty, which is what the HasValue check in the caller relies on.
        return await this.GetDbContext().Connections.Where(x => x.Token == token).Select(x => (Guid?)x.Id).FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<XRayConnectionDto>> GetAllConfigurationsWithDefaultEncryptionAsync()
    {
        // Only rows still marked with the Legacy encryption type are returned.
        var entities = await GetDbContext().Connections
           .Where(c => c.EncryptionType == EncryptionType.Legacy)
           .ToListAsync(_operationContextAccessor.CancellationToken);

        return _mapper.Map<IEnumerable<XRayConnectionDto>>(entities);
    }

    public async Task<XRayConnectionDto> UpdatePasswordAsync(UpdatePassword updatePassword)
    {
        // The unit of work is disposed when the method exits, including on the early null return,
        // where CompleteAsync is never reached.
        using var uow = CreateTransactionUow();

        var entity = await base.FindEntityByIdAsync(updatePassword.Id, false);
        if (entity == null)
        {
            return null;
        }
        // Copies the command's fields onto the loaded entity, so CompleteAsync below persists
        // them.
        _mapper.Map(updatePassword, entity);
        await uow.CompleteAsync(base.CancellationToken);

        return _mapper.Map<XRayConnectionDto>(entity);
    }

}
