
using UiPath.Studio.Ipc.Shared.Services;
using System.Reflection;
using System.Text;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

public interface IProjectCleanupServiceProjectEndpoint
{
    Task<string> CleanupProject(IReadOnlyCollection<string> workflowFilePaths, IpcCancellationToken ict);
}
