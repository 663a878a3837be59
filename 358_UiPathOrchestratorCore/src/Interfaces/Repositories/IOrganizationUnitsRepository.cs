using UiPath.Orchestrator.Core.Model.Folders;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// The tenants' folders.
    /// </summary>
    public interface IOrganizationUnitsRepository : IUiPathRepository<UiOrganizationUnit>
    {
    }
}
