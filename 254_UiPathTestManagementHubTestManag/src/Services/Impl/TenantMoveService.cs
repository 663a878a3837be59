/*
 * Tracks tenant move operations, one record per move, with start and end times, a state and a
 * database version. StartAsync and EndAsync turn off tenant filtering, find the tenant's running
 * record and pass their command to the base class's create or update path. The OnBeforeCreate and
 * OnBeforeUpdate hooks then stamp fields according to the command type. Starting while a move is
 * already running updates that record rather than adding another. Reads return the record with the
 * highest Id for the tenant.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    [UnitOfWork]
    public class TenantMoveService : BaseEntityWithIdService<TestManagementDbContext, TenantMoveEntity, TenantMoveDto>, ITenantMoveService
    {
        private readonly ITenantInfoService _tenantInfoService;
        private readonly IDbVersionService _dbVersionService;

        public TenantMoveService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<TenantMoveService> serviceUtilities,
            ITenantInfoService tenantInfoService, IDbVersionService dbVersionService)
            : base(dbContextProvider, serviceUtilities)
        {
            _tenantInfoService = tenantInfoService ?? throw new ArgumentNullException(nameof(tenantInfoService));
            _dbVersionService = dbVersionService ?? throw new ArgumentNullException(nameof(dbVersionService));
        }

        public async Task<TenantMoveDto> GetTenantMoveAsync(Guid tenantId)
        {
            // Filtering is off because the tenant comes from the argument, not the caller's
            // context. The using scope turns it back on when the method returns.
            using var noTenantFiltering = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

            // When a tenant has several records, sorting by descending Id picks the one with the
            // highest Id.
            var entity = await GetEntitySet()
                            .Where(e => e.TenantId == tenantId)
                            .OrderByDescending(e => e.Id)
                            .FirstOrDefaultAsync(); // Take last if more than one entity found.

            if (entity == null)
            {
                throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("tenantId", tenantId));
            }

            return MapToDto(entity);
        }

        protected override async Task OnBeforeCreate(TenantMoveEntity entity, ICommand command)
        {
            // Only a start command fills in the start time, running state and database version;
            // any other create command leaves these fields as mapped.
            if (command is StartTenantMove)
            {
                await InitTenantMoveEntityAsync(entity);
            }

            await base.OnBeforeCreate(entity, command);
        }

        public async Task<TenantMoveDto> StartAsync(StartTenantMove startTenantMove)
        {
            using var noTenantFiltering = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

            // The tenant must be known to the tenant info service before any record is read or
            // written; otherwise this throws not found.
            bool tenantExistsInUsersMS = await _tenantInfoService.CheckTenantExistsAsync(startTenantMove.TenantId);
            if (!tenantExistsInUsersMS)
            {
                throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("tenantId", startTenantMove.TenantId));
            }

            var move = await GetEntitySet()
                              .Where(e => e.TenantId == startTenantMove.TenantId && e.State == TenantMoveState.Running)
                              .FirstOrDefaultAsync();

            // An existing running move is re-initialized through the update path, where
            // OnBeforeUpdate resets its start time, state and database version.
            if (move != null)
            {
                var result = await UpdateEntityAsync(startTenantMove, move.Id);
                return MapToDto(result);
            }
            else 
            {
                var createdEntity = await CreateEntityAsync(startTenantMove);
                return MapToDto(createdEntity);
            }
        }

        protected override async Task OnBeforeUpdate(TenantMoveEntity entity, ICommand command)
        {
            // Start and end commands are checked separately, so each stamps only its own fields
            // before the base update hook runs.
            if (command is StartTenantMove)
            {
                await InitTenantMoveEntityAsync(entity);
            }
            if (command is EndTenantMove)
            {
                // The end time is taken in UTC, the same as the start time in
                // InitTenantMoveEntityAsync.
                entity.EndTime = DateTime.UtcNow;
            }

            await base.OnBeforeUpdate(entity, command);
        }

        public async Task<TenantMoveDto> EndAsync(EndTenantMove endTenantMove)
        {
            using var noTenantFiltering = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

            // A requested state for which IsEndState is false is rejected as a bad request before
            // the database is queried.
            if (!endTenantMove.State.IsEndState())
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.Generic, ErrorCodes.Generic_ResponseError_BadRequest);
            }

            // Only a running move can be ended. If the tenant has no running record, this throws
            // not found.
            var entity = await GetEntitySet()
                .Where(e => e.TenantId == endTenantMove.TenantId && e.State == TenantMoveState.Running)
                .FirstOrDefaultAsync();
            
            if (entity == null)
            {
                throw new CustomNotFoundException(ErrorMessageNotFound, new KeyValuePair<string, object>("tenantId", endTenantMove.TenantId));
            }

            var result = await UpdateEntityAsync(endTenantMove, entity.Id);

            return MapToDto(result);
        }

        /// <summary>
        /// Shared by the create and update paths, so a fresh start and a restart of a running move
        /// set the same fields.
        /// </summary>
        private async Task InitTenantMoveEntityAsync(TenantMoveEntity entity)
        {
            entity.StartTime = DateTime.UtcNow;
            entity.State = TenantMoveState.Running;
            entity.DbVersionId = await _dbVersionService.GetCurrentDbVersionAsync();
        }
    }
}
