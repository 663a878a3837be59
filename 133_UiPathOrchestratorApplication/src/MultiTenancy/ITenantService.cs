using System.Threading.Tasks;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;

namespace UiPath.Orchestrator.Application.MultiTenancy
{
    /// <summary>
    /// The tenants; the host registers it.
    /// </summary>
    public interface ITenantService
    {
        /// <summary>
        /// The tenant with that name, or null.
        /// </summary>
        Task<TenantDto> GetByNameAsync(string name);
    }
}
