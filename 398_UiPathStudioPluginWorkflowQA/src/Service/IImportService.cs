using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Service
{
    /// <summary>
    /// Imports files that the user picks into the project, at a project item's folder.
    /// </summary>
    public interface IImportService
    {
        Task Import(IProjectItem projectItem);

        bool CanImport(IProjectItem projectItem);
    }
}
