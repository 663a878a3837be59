/*
 * Adapts a generic webhook base service to requirements by fixing the entity, DTO and
 * created/updated event types. It adds one read query and routes create, delete,
 * delete-by-connection and upsert calls to base methods. Each delete route supplies its own
 * deletion event type.
 */
using AutoMapper.QueryableExtensions;

using Microsoft.EntityFrameworkCore;

using System.Linq;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

using CreateDto = UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands.CreateAzureDevOpsEntity;
using DeleteDto = UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands.DeleteAzureDevOpsEntity;
using UpdateDto = UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands.UpdateAzureDevOpsEntity;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Common.UnitOfWork;


namespace UiPath.TestManagementHub.AzureDevOps.Connector.Services.Impl
{
    [UnitOfWork(saveOnTransactionCompleted: true)]
    public class AzureDevOpsRequirementService : AzureDevOpsWebHookService<AzureDevOpsRequirementEntity, AzureDevOpsRequirementDto, ConnectorRequirementCreated, ConnectorRequirementUpdated>, IAzureDevOpsRequirementService
    {
        public AzureDevOpsRequirementService(IDbContextProvider<AzureDevOpsConnectorDbContext> dbContextProvider, IServiceUtilities<AzureDevOpsRequirementService> serviceUtilities) : base(dbContextProvider, serviceUtilities)
        {
        }

        public async Task<IEnumerable<AzureDevOpsRequirementDto>> GetRequirementsByTmIds(IEnumerable<Guid> linkedTmhRequirements)
        {
            // The query stays deferred until it is listed below, so EF Core turns Contains into an
            // IN filter on TmRequirementId; an empty id list returns no rows.
            var requirements = GetEntitySet().Where(req => linkedTmhRequirements.Contains(req.TmRequirementId));

            // ProjectTo maps inside the database query rather than loading whole entities, and the
            // operation context's token can cancel the read.
            return await _mapper.ProjectTo<AzureDevOpsRequirementDto>(requirements)
                .ToListAsync(_operationContextAccessor.CancellationToken);
        }
        public Task<AzureDevOpsRequirementDto> CreateAzureDevOpsEntityAsync(CreateDto createAzureDevOpsEntity)
            => CreateAdoEntityAsync(createAzureDevOpsEntity);

        /// <summary>
        /// Single-item deletion passes the singular ConnectorRequirementDeleted type to the base
        /// method.
        /// </summary>
        public Task DeleteAzureDevOpsEntityAsync(DeleteDto deleteAzureDevOpsEntity)
            => DeleteAzureDevOpsEntityAsync<ConnectorRequirementDeleted>(deleteAzureDevOpsEntity);

        /// <summary>
        /// Bulk deletion by connection passes the plural ConnectorRequirementsDeleted type instead,
        /// unlike the single delete above.
        /// </summary>
        public Task DeleteAzureDevOpsEntitiesByConnectionAsync(Guid connectionId)
            => DeleteByConnectionIdAsync<ConnectorRequirementsDeleted>(connectionId);

        public Task<AzureDevOpsRequirementDto> UpsertAzureDevOpsEntityAsync(UpdateDto updateAzureDevOpsEntity)
            => UpsertAdoEntityAsync(updateAzureDevOpsEntity);
    }
}
