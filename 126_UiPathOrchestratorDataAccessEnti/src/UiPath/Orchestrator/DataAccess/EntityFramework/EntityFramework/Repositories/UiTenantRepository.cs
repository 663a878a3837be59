using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The tenants, over the orchestrator's context.
    /// </summary>
    public class UiTenantRepository : UiPathRepository<UiTenant, int>, IUiTenantRepository
    {
        public UiTenantRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
