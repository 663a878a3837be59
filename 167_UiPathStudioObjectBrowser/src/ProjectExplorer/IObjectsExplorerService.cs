using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    /// <summary>
    /// Shows the project's object library folder in the project explorer.
    /// </summary>
    public interface IObjectsExplorerService : IProjectExplorerService
    {
    }
}
