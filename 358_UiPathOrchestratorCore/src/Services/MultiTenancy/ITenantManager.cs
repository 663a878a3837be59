using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    public interface ITenantManager
    {
        Task<bool> IsActiveAsync(int tenantId);
    }
}
