/*
 * Answers ServiceNow connection questions by combining a shared capability service with this
 * connector's own connection table. The token checks look up the connection whose token matches,
 * then ask the capability service whether it has requirement or test-case capability. The project
 * queries do the reverse: they ask the capability service for ServiceNow connector ids with defect
 * or execution capability, then load those rows and map them to DTOs. The database context, mapper
 * and cancellation token are inherited from the base connection service.
 */
using AutoMapper;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl
{
    public class ServiceNowConnectionService : BaseConnectionService<ServiceNowConnectorDbContext, ServiceNowConnectionDto, ServiceNowConnectionEntity, CreateServiceNowConnection>, IServiceNowConnectionService
    {
        private readonly IServiceProxy<IConnectorCapabilityService> _connectorCapabilityServiceProxy;

        public ServiceNowConnectionService(
            IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider,
            IServiceUtilities<ServiceNowConnectionService> serviceUtilities,
            IServiceProxy<IConnectorCapabilityService> connectorCapabilityServiceProxy
            ) : base(dbContextProvider, serviceUtilities)
        {
            // A missing proxy fails at construction instead of at the first capability call.
            _connectorCapabilityServiceProxy = connectorCapabilityServiceProxy ?? throw new ArgumentNullException(nameof(connectorCapabilityServiceProxy));
        }

        public async Task<bool> CheckRequirementCapabilityByTokenAsync(string token)
        {
            var connectionId = await GetConnectionIdByToken(token);
            // A token that matches no connection gives null, and the check answers false without
            // calling the capability service.
            if (connectionId == null)
            {
                return false;
            }

            // The null case returned above, so the cast to Guid cannot fail here.
            return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync((Guid)connectionId, CapabilityType.Requirement);
        }

        public async Task<bool> CheckTestCaseCapabilityByTokenAsync(string token)
        {
            var connectionId = await GetConnectionIdByToken(token);
            if (connectionId == null)
            {
                return false;
            }

            return await _connectorCapabilityServiceProxy.Service.CheckConnectionCapabilityAsync((Guid)connectionId, CapabilityType.TestCase);
        }

        public async Task<IEnumerable<ServiceNowConnectionDto>> GetDefectConnectionsByTmProjectIdAsync(Guid tmProjectId)
        {
            // The "ServiceNow" argument limits the ids to this connector type. The result is
            // materialised once, so the emptiness test and the database filter read the same list.
            var defectConnectionIds = (await _connectorCapabilityServiceProxy
                .Service
                .GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Defect, tmProjectId, "ServiceNow"))
                .ToList();

            return await HandleCapableConnections(defectConnectionIds);
        }

        public async Task<IEnumerable<ServiceNowConnectionDto>> GetExecutionConnectionsByTmProjectIdAsync(Guid tmProjectId)
        {
            var executionConnectionIds = (await _connectorCapabilityServiceProxy
                .Service
                .GetAllConnectorIdsWithCapabilityAsync(CapabilityType.Execution, tmProjectId, "ServiceNow"))
                .ToList();

            return await HandleCapableConnections(executionConnectionIds);
        }

        private async Task<IEnumerable<ServiceNowConnectionDto>> HandleCapableConnections(List<Guid> capableConnectionIds)
        {
            // An empty id list returns at once and skips the database query.
            if (!capableConnectionIds.Any())
            {
                return Enumerable.Empty<ServiceNowConnectionDto>();
            }

            var serviceNowConnections = await GetServiceNowConnectionEntitiesByIdsAsync(capableConnectionIds);
            return _mapper.Map<IEnumerable<ServiceNowConnectionDto>>(serviceNowConnections);
        }

        private async Task<IEnumerable<ServiceNowConnectionEntity>> GetServiceNowConnectionEntitiesByIdsAsync(IEnumerable<Guid> ids)
        {
            // Ids with no stored row are dropped. For example, three capable ids with only two
            // matching rows give two DTOs.
            return await GetDbContext()
                .Connections
                .Where(c => ids.Contains(c.Id))
                .ToListAsync(_operationContextAccessor.CancellationToken);
        }

        private async Task<Guid?> GetConnectionIdByToken(string token)
        {
            // Projecting to a nullable Guid makes FirstOrDefaultAsync return null rather than
            // Guid.Empty when no token matches. If several rows share a token, whichever row the
            // unordered query returns first is used.
            return await GetDbContext().Connections
                .Where(x => x.Token == token)
                .Select(x => (Guid?)x.Id)
                .FirstOrDefaultAsync(_operationContextAccessor.CancellationToken);
        }
    }
}
