using System.Threading.Tasks;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Folders of the current tenant.
    /// </summary>
    public interface IFoldersService
    {
        Task DeleteAsync(long id);
    }
}
