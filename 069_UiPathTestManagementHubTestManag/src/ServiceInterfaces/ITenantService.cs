/*
 * Extends ITenantInfoService with authenticating a tenant from a partition key, deleting a tenant
 * through a command, and checking whether a tenant belongs to an account.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces
{
    public interface ITenantService : ITenantInfoService
    {
        /// <summary>
        /// Both flags default to false, so a call with only a partition key turns neither option
        /// on.
        /// </summary>
        Task<Guid> AuthenticateTenantAsync(string partitionKey, bool hasTenantFullAccess = false, bool checkTenantExists = false);
        Task DeleteAsync(DeleteTenant cmd);
        Task<bool> IsTenantPartOfAccountAsync(Guid tenantId, Guid accountId);
    }
}
