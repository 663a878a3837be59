/*
 * Declares the contract for Tenant entities: lookup by integer id, name, global id or partition
 * id, listing all tenants or those of one user, update, soft delete by global id, and
 * create-or-update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ITenantService
    {
        Task<Tenant> GetAsync(int tenantId);

        Task<Tenant> GetAsync(string tenantName);

        Task<Tenant> GetAsync(Guid tenantGlobalId);

        Task<Tenant> GetByPartitionIdAsync(int partitionId);

        Task<IEnumerable<Tenant>> GetAllAsync();

        Task<IList<Tenant>> GetTenantsByUser(Guid userId);

        Task<Tenant> UpdateAsync(Tenant tenant);

        Task<bool> SoftDeleteAsync(Guid tenantGlobalId);

        Task<Tenant> CreateOrUpdateAsync(Tenant tenant);
    }
}
