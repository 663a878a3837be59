using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Folders;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The tenants' folders, over the orchestrator's context.
    /// </summary>
    public class OrganizationUnitsRepository : UiPathRepository<UiOrganizationUnit>, IOrganizationUnitsRepository
    {
        public OrganizationUnitsRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
            : base(dbContextProvider)
        {
        }
    }
}
