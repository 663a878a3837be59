using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    /// <summary>The status bar button that shows the current folder and picks another.</summary>
    public interface IFoldersPopupViewModel : IStatusBarItem
    {
    }
}
