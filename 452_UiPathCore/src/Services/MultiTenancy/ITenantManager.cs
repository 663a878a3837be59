/*
 * Tenant lookup and creation; creation returns an ASP.NET Identity result, and roles are added to
 * a tenant by id.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using UiPath.Core.Model.MultiTenancy;

namespace UiPath.Core.Services.MultiTenancy
{
    public interface ITenantManager
    {
        UiTenant FindByTenancyName(string tenancyName);

        Task<IdentityResult> CreateAsync(UiTenant tenant);
        
        void AddRoles(int tenantId);

        Task<UiTenant> GetByIdAsync(int id);
    }
}
