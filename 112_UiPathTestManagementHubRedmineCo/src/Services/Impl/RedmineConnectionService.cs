/*
 * Reads and updates stored Redmine connection records on top of the generic connection service
 * base, mapping entities to DTOs. Defect connections are found by asking the capability service
 * for Redmine connector ids with the Defect capability in a test management project, then loading
 * those rows. Requirement polling lists the connections with a requirement type set, and records a
 * last polling time per connection. When the operation context has no tenant key, the polling list
 * and the single lookup run with tenant filtering disabled, so rows of every tenant are visible. A
 * missing connection is returned as null rather than thrown.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Authorization;
using UiPath.TestManagementHub.Redmine.Connector.Extensions;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Redmine.Connector.Services.Impl
{
    [UnitOfWork]
    public class RedmineConnectionService : BaseConnectionService<RedmineConnectorDbContext, RedmineConnectionDto, RedmineConnectionEntity, CreateRedmineConnection>,
        IRedmineConnectionService, ITokenCheckService
    {

        /// <summary>
        /// Gives access to the capability service that says which connections have the Defect
        /// capability.
        /// </summary>
        private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;
        private readonly UiPath.TestManagementHub.WebApiCommon.IOperationContextAccessor _operationContextAccessor;

        public RedmineConnectionService(
            IDbContextProvider<RedmineConnectorDbContext> dbContextProvider,
            IServiceUtilities<RedmineConnectionService> serviceUtilities,
            IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy,
            UiPath.TestManagementHub.WebApiCommon.IOperationContextAccessor operationContextAccessor) : base(dbContextProvider, serviceUtilities)
        {
            _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy;
            // The accessor supplies the tenant key and the cancellation token, so a null accessor
            // fails construction at once.
            _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        }

        public async Task<IEnumerable<RedmineConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(
           Guid tmProjectId)
        {
            var defectConnectionIds = await _connectorCapabilityServiceProxy.Service.GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, "Redmine");

            // With no matching ids, the method returns an empty result and skips the database
            // query.
            if (!defectConnectionIds.Any())
                return Enumerable.Empty<RedmineConnectionDto>();

            var defectRedmineConnections = await GetRedmineConnectionEntityByIdsAsync(defectConnectionIds);

            return _mapper.Map<IEnumerable<RedmineConnectionDto>>(defectRedmineConnections);
        }

        private Task<List<RedmineConnectionEntity>> GetRedmineConnectionEntityByIdsAsync(IEnumerable<Guid> ids)
        {
            // EF Core turns the Contains over ids into an IN filter, so ids with no row are simply
            // absent from the result. The query honours the operation's cancellation token.
            return GetDbContext().Connections.Where(c => ids.Contains(c.Id)).ToListAsync(_operationContextAccessor.CancellationToken);
        }


        public async Task<IEnumerable<RedmineConnectionDto>> GetAllForRequirementPullingAsync()
        {
            // If a tenant key exists, the variable is null and using skips Dispose, so normal
            // tenant filtering applies. Otherwise the disabled-filtering scope lasts until the
            // block ends.
            using (var disableTenantFiltering =
                _operationContextAccessor.OperationContext?.TenantKey == null
                ? _operationContextAccessor.SetScoped((ctx) =>
                {
                    ctx.WithTenantFilteringDisabled();
                })
                : null)
            {

                var dbContext = GetDbContext();
                // Connections whose requirement type is null or the literal "[]" are left out, so
                // only those with requirement types configured are polled.
                var connections = await dbContext.Connections.Where(c => c.RequirementType != null && !c.RequirementType.Equals("[]")).ToListAsync(CancellationToken);

                return _mapper.Map<IEnumerable<RedmineConnectionDto>>(connections);
            }
        }

        public async Task UpdateLastSync(Guid id, DateTime lastRequirementsPolling)
        {
            var dbContext = GetDbContext();
            var connectionsForPolling = await FindEntityByIdAsync(id, true);
            // Only the polling timestamp is changed. SaveChangesAsync below then writes the
            // context's pending changes.
            connectionsForPolling.LastRequirementsPolling = lastRequirementsPolling;

            await dbContext.SaveChangesAsync();
        }

        public async Task<RedmineConnectionDto> GetRedmineConnectionAsync(Guid id)
        {
           
            try
            {
                using (var disableTenantFiltering =
                   _operationContextAccessor.OperationContext?.TenantKey == null
                   ? _operationContextAccessor.SetScoped((ctx) =>
                   {
                       ctx.WithTenantFilteringDisabled();
                   })
                   : null)
                {
              var redmineConnector = await GetByIdAsync(id);

              return redmineConnector;
                }

            }
            catch (Common.Exceptions.CustomNotFoundException)
            {
                // Callers must handle null for an id with no row visible in the current scope.
                return null;
            }
        }

        public ValueTask<bool> IsConnectorTmProjectDeleted(Guid tmProjectId)
        {
            // Delegates to the shared project status provider and reads no connection data.
            return _serviceUtilities.ProjectStatusProvider.IsProjectDeleted(tmProjectId);
        }
    }
}
