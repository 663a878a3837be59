using Abp.Authorization.Users;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// Users' memberships of organization units (folders).
    /// </summary>
    public interface IUserOrganizationUnitsRepository : IUiPathRepository<UserOrganizationUnit>
    {
    }
}
