/*
 * Saves a workflow project model to a destination directory asynchronously.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Services.Interfaces
{
    internal interface IWorkflowProjectSaveAsService
    {
        Task SaveAs(IWorkflowProjectModel source, string destinationDir);
    }
}
