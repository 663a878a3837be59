using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces
{
    /// <summary>
    /// The project explorer's "Extract as Template" action on workflow files.
    /// </summary>
    internal interface IWorkflowTemplateProjectItemUIService : IActionUiService<IProjectItem>
    {
    }
}
