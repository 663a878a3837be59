/*
 * Provisions tenants: AssureTenantAsync takes tenant info as a DTO and CreateTenantAsync takes a
 * CreateTenant command, and both return a TenantDto.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ITenantProvisioningService
{
    Task<TenantDto> AssureTenantAsync(TenantDto tenantInfo);
    Task<TenantDto> CreateTenantAsync(CreateTenant cmd);
}
