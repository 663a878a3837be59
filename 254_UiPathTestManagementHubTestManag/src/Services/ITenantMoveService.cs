/*
 * Declares a tenant move lifecycle: read the move for a tenant id, start it with one command and
 * end it with another, each returning a TenantMoveDto.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITenantMoveService
{
    Task<TenantMoveDto> GetTenantMoveAsync(Guid tenantId);
    Task<TenantMoveDto> StartAsync(StartTenantMove startTenantMove);
    Task<TenantMoveDto> EndAsync(EndTenantMove endTenantMove);
}
