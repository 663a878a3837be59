/*
 * Pairs decommissioning a tenant with restoring one. Each operation takes its own command and
 * returns its own response DTO.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces
{
    public interface ITenantDecommissionService
    {
        Task<TenantDecommissionResponseDto> DecommissionTenantAsync(DecommissionTenant decommissionTenant);
        Task<TenantRestoreResponseDto> RestoreTenantAsync(RestoreTenant restoreTenant);
    }
}
