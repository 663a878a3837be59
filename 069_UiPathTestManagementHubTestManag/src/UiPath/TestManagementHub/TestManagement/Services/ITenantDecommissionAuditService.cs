/*
 * Contract for tenant decommission audit records: create an entry, update it through its own
 * command type, and list the entries that match a request model.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.TestManagement.Services;

public interface ITenantDecommissionAuditService
{
    Task<TenantDecommissionAuditDto> CreateAsync(CreateTenantDecommissionAudit tenantDecommissionAudit);
    Task<TenantDecommissionAuditDto> UpdateAsync(UpdateTenantDecommissionAudit tenantDecommissionAudit);
    /// <summary>
    /// Returns every entry the request model selects, as a plain collection rather than a paged
    /// model.
    /// </summary>
    Task<IEnumerable<TenantDecommissionAuditDto>> GetAsync(TenantDecommissionAuditRequestModelDto requestDto);
}
