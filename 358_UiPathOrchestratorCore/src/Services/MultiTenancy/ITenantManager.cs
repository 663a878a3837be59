using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    /// <summary>
    /// The orchestrator's tenants.
    /// </summary>
    public interface ITenantManager
    {
        /// <summary>
        /// The tenant with the id, or null.
        /// </summary>
        Task<UiTenant> GetByIdAsync(int id);

        /// <summary>
        /// Whether the tenant with the id is active.
        /// </summary>
        Task<bool> IsActiveAsync(int tenantId);

        /// <summary>
        /// The tenant with the name, or null.
        /// </summary>
        Task<UiTenant> FindByTenantNameAsync(string tenantName);
    }
}
