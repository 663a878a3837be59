using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.WebApiCommon.Service;

public interface ITenantInfoService
{
    /// <summary>
    /// The task runner awaits this and applies the result with null-conditional access, so callers
    /// there tolerate a null tenant.
    /// </summary>
    Task<TenantDto> GetByIdAsync(System.Guid tenantId);

    Task<bool> CheckTenantExistsAsync(System.Guid tenantId);

    Task<IList<TenantDto>> GetAllTenantsAsync();

    /// <summary>
    /// A tenant can exist and still be soft-deleted, so existence and deletion are checked
    /// separately.
    /// </summary>
    Task<bool> IsTenantSoftDeletedAsync(System.Guid tenantId);

    /// <summary>
    /// Forgets the tenant that the current operation looked up; a service that keeps none has
    /// nothing to forget.
    /// </summary>
    void ClearCurrentTenantInfo()
    {
    }
}
