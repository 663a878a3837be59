using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    /// <summary>
    /// Offers the project explorer's actions of the object library's items.
    /// </summary>
    public interface IObjectProjectItemUiService : IActionUiService<IProjectItem>
    {
    }
}
