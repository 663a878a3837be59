using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    public interface IUiTenantRepository : IUiPathRepository<UiTenant, int>
    {
    }
}
