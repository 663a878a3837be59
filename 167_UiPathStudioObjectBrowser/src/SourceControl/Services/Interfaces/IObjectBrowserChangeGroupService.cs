using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces
{
    /// <summary>
    /// Groups the object library's changed files by the objects they describe in source control's changes tree.
    /// </summary>
    public interface IObjectBrowserChangeGroupService : IChangeGroupService
    {
    }
}
