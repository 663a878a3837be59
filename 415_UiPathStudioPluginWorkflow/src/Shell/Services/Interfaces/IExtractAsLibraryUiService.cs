using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces
{
    /// <summary>
    /// The project explorer's "Extract as Library" action on folders.
    /// </summary>
    internal interface IExtractAsLibraryUiService : IActionUiService<IProjectItem>
    {
    }
}
