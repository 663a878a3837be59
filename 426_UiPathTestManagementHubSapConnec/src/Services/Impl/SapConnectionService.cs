/*
 * Reads and updates SAP connection records on top of the generic base connection service, which
 * supplies the DbContext, the entity lookups, the mapper and the logger. The two read methods
 * share one pattern. When the current operation context carries no tenant key, tenant filtering is
 * switched off in a scoped context, and that scope is disposed in a finally block, so these
 * lookups also work outside a tenant request.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Sap.Connector.Persistence;
using UiPath.TestManagementHub.Sap.Connector.Properties;
using UiPath.TestManagementHub.Sap.Connector.Domain;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.Sap.Connector.Services.Impl;

[UnitOfWork]
public class SapConnectionService(
    IDbContextProvider<SapConnectorDbContext> dbContextProvider,
    IServiceUtilities<SapConnectionService> serviceUtilities,
    IOperationContextAccessor operationContextAccessor)
    : BaseConnectionService<SapConnectorDbContext, SapConnectionDto, SapConnectionEntity,
        CreateSapConnection>(dbContextProvider, serviceUtilities), ISapConnectionService
{
    private readonly IOperationContextAccessor _operationContextAccessor = operationContextAccessor;

    /// <summary>
    /// Loads the connection through the base lookup, stamps the new polling time and saves. The
    /// change is written only if the loaded entity is tracked by the context that GetDbContext
    /// returns.
    /// </summary>
    public async Task UpdateLastSync(Guid id, DateTime lastRequirementsPolling)
    {
        var dbContext = GetDbContext();
        var connectionsForPolling = await FindEntityByIdAsync(id, true);
        connectionsForPolling.LastRequirementsPolling = lastRequirementsPolling;
        await dbContext.SaveChangesAsync();
    }

    public async Task<SapConnectionDto> GetSapConnectionAsync(Guid id)
    {
        IDisposable? operationContextIDisposable = null;
        // A null operation context is treated the same as a missing tenant key, so tenant
        // filtering is disabled in both cases.
        if (_operationContextAccessor.OperationContext?.TenantKey == null)
        {
            operationContextIDisposable =
                _operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled());
        }
        
        try
        {
            SapConnectionDto connectionDto = await GetByIdAsync(id);
            return connectionDto;
        }
        catch (CustomNotFoundException e)
        {
            // A missing connection becomes a null result plus a warning. Any other exception still
            // propagates once the finally block has run.
            _logger.LogWarning(e, "Failed to get Sap connection by Id");
            return null;
        }
        finally
        {
            // Disposing ends the filter-disabled scope. The variable stays null when a tenant key
            // was present, so nothing is undone in that case.
            operationContextIDisposable?.Dispose();
        }
    }

    public async Task<IEnumerable<SapConnectionDto>> GetAllForHeatmapDataPullingAsync()
    {
        IDisposable? operationContextIDisposable = null;
        if (_operationContextAccessor.OperationContext?.TenantKey == null)
        {
            operationContextIDisposable =
                _operationContextAccessor.SetScoped(ctx => ctx.WithTenantFilteringDisabled());
        }

        try
        {
            SapConnectorDbContext dbContext = _dbContextProvider.GetDbContext();

            // Only connections whose DataSource exactly equals this string are loaded. When none
            // match, the result maps to an empty sequence rather than null.
            var examCloudConnections = 
                await dbContext.Connections
                    .Where(c => c.DataSource == "connectSapInstance")
                    .ToListAsync();

            var modelDtos = _serviceUtilities.Mapper
                .Map<IEnumerable<SapConnectionDto>>(examCloudConnections);

            return modelDtos;
        }
        finally
        {
            operationContextIDisposable?.Dispose();
        }
    }

    public ValueTask<bool> IsConnectorTmProjectDeleted(Guid tmProjectId)
    {
        return _serviceUtilities.ProjectStatusProvider.IsProjectDeleted(tmProjectId);
    }
}
