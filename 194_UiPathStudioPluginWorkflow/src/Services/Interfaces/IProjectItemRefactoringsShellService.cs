using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The designer's refactorings that the shell asks for in an open workflow: the workflow's invokes of the
    /// extracted workflows become the installed library's compiled activities.
    /// </summary>
    public interface IProjectItemRefactoringsShellService
    {
        /// <summary>Replaces the workflow's invoke activities of the library's workflows; true when any was replaced.</summary>
        Task<bool> ReplaceInvokeWithCompiledActivity(string workflowId, string libraryProjectName, ProjectPackage installedPackage);

        /// <summary>Replaces the whole workflow with the library's activity of the given type; true when it was replaced.</summary>
        Task<bool> ReplaceWorkflowWithCompiledActivity(string workflowId, string typeFullName, ProjectPackage installedPackage);
    }
}
