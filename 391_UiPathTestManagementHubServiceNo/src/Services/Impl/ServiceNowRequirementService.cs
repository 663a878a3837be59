/*
 * Reads and maintains ServiceNow requirement records stored in the connector database. A lookup by
 * linked test-management requirement IDs projects entities straight into DTOs inside the query.
 * Create, update and delete calls forward to generic base-class methods, each typed with the
 * connector event that matches the operation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.ServiceNow.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl
{
    [UnitOfWork]
    public class ServiceNowRequirementService : ServiceNowWebHookService<ServiceNowRequirementEntity, ServiceNowRequirementDto>, IServiceNowRequirementService
    {

        public ServiceNowRequirementService(IDbContextProvider<ServiceNowConnectorDbContext> dbContextProvider, IServiceUtilities<ServiceNowRequirementService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
        {
        }

        public async Task<IEnumerable<ServiceNowRequirementDto>> GetRequirementsByTmIds(IEnumerable<System.Guid> linkedTmhRequirements)
        {
            // Under EF Core, Contains on the ID collection becomes an SQL IN filter, so matching
            // happens in the database; an empty collection yields an empty list.
            var requirements = GetQueryable().Where(req => linkedTmhRequirements.Contains(req.TmRequirementId));
            // ProjectTo selects only the DTO's fields in the query instead of loading whole
            // entities. The operation's cancellation token can abort the read.
            return await _mapper.ProjectTo<ServiceNowRequirementDto>(requirements).ToListAsync(_operationContextAccessor.CancellationToken);
        }

        public async Task<ServiceNowRequirementDto> CreateEntityAsync(CreateEntity createEntity) => await this.CreateEntityAsync<ConnectorRequirementCreated>(createEntity);

        public async Task DeleteEntityAsync(DeleteEntity deleteEntity) => await this.DeleteEntityAsync<ConnectorRequirementDeleted>(deleteEntity);

        /// <summary>
        /// Removes all requirements of one connection in a single call, tagged with the plural
        /// deleted event rather than the single-entity one.
        /// </summary>
        public async Task DeleteEntitiesByConnectionAsync(System.Guid connectionId) => await this.DeleteByConnectionIdAsync<ConnectorRequirementsDeleted>(connectionId);

        public async Task<ServiceNowRequirementDto> UpdateEntityAsync(UpdateEntity updateEntity) => await this.UpdateEntityAsync<ConnectorRequirementUpdated>(updateEntity);
    }
}
