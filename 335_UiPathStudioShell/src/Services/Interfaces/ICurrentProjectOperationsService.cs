/*
 * Contract for copying a project to a destination folder and for closing the current project
 * before opening one from a folder.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;

namespace UiPath.Studio.Shell.Services.Interfaces;
internal interface ICurrentProjectOperationsService
{
    Task CopyProjectTo(IProject project, string destinationPath);
    Task<IWorkflowProjectModel> CloseCurrentThenOpenProjectFrom(string projectPath);
}
