/*
 * Declares step records for a tenant move: create, update and patch each take their own command
 * and return the step DTO, and steps are listed by tenant id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITenantMoveStepService
{
    Task<TenantMoveStepDto> CreateStepAsync(CreateTenantMoveStep step);
    Task<TenantMoveStepDto> UpdateStepAsync(UpdateTenantMoveStep step);
    Task<TenantMoveStepDto> PatchStepAsync(PatchTenantMoveStep patch);
    Task<IEnumerable<TenantMoveStepDto>> GetStepsAsync(Guid tenantId);
}
