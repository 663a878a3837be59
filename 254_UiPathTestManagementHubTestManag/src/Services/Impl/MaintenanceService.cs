/*
 * Tracks each tenant's maintenance session as a stored entity and moves it through drain, suspend
 * and end phases. Every read and write runs with tenant filtering disabled, so lookups pick the
 * tenant by an explicit TenantId match, and a session counts as active only while its State is not
 * None. StartAsync routes to the private drain or suspend helpers, which create a session or reuse
 * the active one. EndAsync updates the active session with an end command, and the OnBeforeUpdate
 * override publishes an ending event carrying the session's start time before the base update hook
 * runs.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.UnitOfWork;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class MaintenanceService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities<MaintenanceService> serviceUtilities)
    : BaseEntityWithIdService<TestManagementDbContext, MaintenanceSessionEntity, MaintenanceDto>(dbContextProvider, serviceUtilities), IMaintenanceService, IMaintenanceQueryService
{
    /// <summary>
    /// Returns the maintenance status for a specific tenant (default phase if no record exists).
    /// </summary>
    public async Task<MaintenanceDto> GetTenantMaintenanceInfoAsync(Guid tenantId)
    {
        // Filtering is switched off only for this using block, so the service can read another
        // tenant's row; the TenantId predicate below does the narrowing instead.
        using (_operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            // Rows left in State None are skipped, so a tenant whose only rows are None gets a
            // fresh DTO with State None rather than an error.
            var entity = await GetEntitySet().Where(e => e.State != MaintenanceState.None).FirstOrDefaultAsync(e => e.TenantId == tenantId);
            return new MaintenanceDto
            {
                TenantId = tenantId,
                State = entity?.State ?? MaintenanceState.None
            };
        }
    }

    /// <summary>
    /// Returns maintenance status for all tenants. Excludes phase 0.
    /// </summary>
    public async Task<List<MaintenanceTenantInfo>> GetAllAsync()
    {
        using (_operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            // Only active sessions are projected straight to MaintenanceTenantInfo, and the result
            // covers every tenant; an empty list means no tenant is in maintenance.
            var tenantData = await GetQueryable().Where(e => e.State != MaintenanceState.None)
                .Select(e => new MaintenanceTenantInfo { TenantId = e.TenantId, State = e.State })
                .ToListAsync();

            return tenantData;
        }
    }

    /// <summary>
    /// Advances a tenant to the requested maintenance phase.
    /// </summary>
    public async Task<MaintenanceDto> StartAsync(MaintenanceState phase, Guid tenantId)
    {
        // Only Draining and Suspended can be started; for example, passing None or any other phase
        // throws MaintenanceInvalidPhase before any database access.
        return phase switch
        {
            MaintenanceState.Draining => await DrainAsync(tenantId),
            MaintenanceState.Suspended => await SuspendAsync(tenantId),
            _ => throw new CustomInvalidOperationException(ApplicationErrorCode.MaintenanceInvalidPhase,
                $"Cannot start phase {phase} (valid: {MaintenanceState.Draining},{MaintenanceState.Suspended}).")
        };
    }

    /// <summary>
    /// Ends maintenance for the tenant by updating its maintenance session.
    /// </summary>
    public async Task<MaintenanceDto> EndAsync(Guid tenantId)
    {
        using (_operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            var entity = await GetEntitySet().FirstOrDefaultAsync(e => e.TenantId == tenantId && e.State != MaintenanceState.None);
            // Ending needs an active session, so a repeated end call, or one for a tenant that
            // never started, fails with MaintenanceNotInProgress.
            if (entity is null)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.MaintenanceNotInProgress,
                    $"Tenant {tenantId} not in maintenance ");
            }
            var command = new MaintenanceEnd
            {
                TenantId = tenantId,
                EndedAt = DateTime.UtcNow,
            };
            var updated = await UpdateEntityAsync(command, entity.Id, true);
            return MapToDto(updated);  
        }
    }

    /// <summary>
    /// On MaintenanceEnd, publishes an event carrying the maintenance start time.
    /// </summary>
    protected override async Task OnBeforeUpdate(MaintenanceSessionEntity entity, ICommand command)
    {
        // Only end commands publish; suspend updates pass straight to the base hook.
        if (command is MaintenanceEnd)
        {
            var messageToSend = _mapper.Map<MaintenanceEnding>(command);
            // A session suspended without a prior drain has no DrainedAt, so its suspend time
            // is used as the maintenance start instead.
            messageToSend.MaintenanceStart = entity.DrainedAt ?? entity.SuspendedAt ?? DateTime.UtcNow;
            // The event goes out before the base hook runs, so if publishing throws, the base hook
            // is not reached.
            await _simpleServiceBus.Publish<MaintenanceEnding>(messageToSend);
        }
        await base.OnBeforeUpdate(entity, command);
    }

    // ===== private helper methods =====
    private async Task<MaintenanceDto> DrainAsync(Guid tenantId)
    {
        using (_operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            var entity = await GetEntitySet().FirstOrDefaultAsync(e => e.TenantId == tenantId && e.State != MaintenanceState.None);
            // Draining is idempotent: any active session, including one already Suspended, is
            // returned unchanged and its DrainedAt is not reset.
            if (entity is not null)
            {
                return MapToDto(entity);
            }
            var command = new MaintenanceDrain
            {
                TenantId = tenantId,
                DrainedAt = DateTime.UtcNow,
            };
            // A session created here holds DrainedAt, which later serves as the start time in the
            // ending event.
            var created = await CreateEntityAsync(command);
            return MapToDto(created);   
        }
    }

    /// <summary>
    /// At drain, the entity is created if missing. At suspend, either create or update.
    /// </summary>
    private async Task<MaintenanceDto> SuspendAsync(Guid tenantId)
    {
        using (_operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled()))
        {
            // The same active-session lookup as drain, but an existing session is updated rather
            // than returned as is.
            var entity = await GetEntitySet().FirstOrDefaultAsync(e => e.TenantId == tenantId && e.State != MaintenanceState.None);
            //create maintainance suspended if it does not exsit
            if(entity is null)
            {
                var command = new MaintenanceSuspend
                {
                    TenantId = tenantId,
                    SuspendedAt = DateTime.UtcNow
                };
                // A session created here has no DrainedAt, which is why the ending event falls
                // back to SuspendedAt.
                var created = await CreateEntityAsync(command);
                return MapToDto(created);
            }
            //update maintainance suspended
            {
                var command = new MaintenanceSuspend
                {
                    TenantId = tenantId,
                    SuspendedAt = DateTime.UtcNow
                };
                // Suspending an already suspended tenant updates the same row again with a new
                // SuspendedAt, so a second suspend call does not add another session.
                var updated = await UpdateEntityAsync(command, entity.Id, true);
                return MapToDto(updated);
            } 
        }
    }    
}
