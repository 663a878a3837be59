/*
 * Reads and writes the steps of a tenant move. The parent move is found through the tenant move
 * service, and storage and mapping are left to the shared base entity service. Each public method
 * turns tenant filtering off for its own duration, so steps are reachable whatever the current
 * operation's tenant is. Creation fills in the move id from the tenant before saving, while update
 * and patch locate the step by its id.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork(true)]
public class TenantMoveStepService : BaseEntityWithIdService<TestManagementDbContext, TenantMoveStepEntity, TenantMoveStepDto>, ITenantMoveStepService
{
    private readonly ITenantMoveService _tenantMoveService;

    public TenantMoveStepService(
        IDbContextProvider<TestManagementDbContext> dbContextProvider,
        IServiceUtilities<TenantMoveStepService> serviceUtilities,
        ITenantMoveService tenantMoveService
    )
        : base(dbContextProvider, serviceUtilities)
    {
        _tenantMoveService = tenantMoveService ?? throw new ArgumentNullException(nameof(tenantMoveService));
    }

    public async Task<IEnumerable<TenantMoveStepDto>> GetStepsAsync(Guid tenantId)
    {
        // Filtering stays off until this using scope ends with the method.
        using var scoped = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

        // Steps are keyed by move id rather than tenant id, so the move is looked up first.
        var move = await _tenantMoveService.GetTenantMoveAsync(tenantId);

        var steps = await GetDbContext().TenantMoveSteps
            .Where(x => x.TenantMoveId == move.Id)
            .ToListAsync();

        // Materialises the mapped steps so enumerating the result does not re-run the mapping.
        return steps.Select(x => MapToDto(x)).ToList();
    }

    public async Task<TenantMoveStepDto> CreateStepAsync(CreateTenantMoveStep step)
    {
        using var scoped = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

        var move = await _tenantMoveService.GetTenantMoveAsync(step.TenantId);
        // Any move id supplied by the caller is overwritten with the id of the move found for the
        // tenant.
        step.TenantMoveId = move.Id;

        var entity = await CreateEntityAsync(step);

        return MapToDto(entity);
    }

    public async Task<TenantMoveStepDto> UpdateStepAsync(UpdateTenantMoveStep step)
    {
        using var scoped = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());
        
        var entity = await UpdateEntityAsync(step, step.Id);

        return MapToDto(entity);
    }

    public async Task<TenantMoveStepDto> PatchStepAsync(PatchTenantMoveStep patch)
    {
        using var scoped = _operationContextAccessor.SetScoped(oc => oc.WithTenantFilteringDisabled());

        // Converts the incoming patch into one typed against the entity, so the base service can
        // apply it to the entity.
        var patcher = _mapper.Map<JsonPatchDocument<TenantMoveStepEntity>>(patch.Patch);

        var entity = await PatchEntityAsync(patch, patcher, patch.Id);

        return MapToDto(entity);
    }
}
