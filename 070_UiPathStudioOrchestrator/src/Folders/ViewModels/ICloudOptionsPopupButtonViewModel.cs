using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    /// <summary>The status bar button with the connection's menu (refresh, disconnect, sign in).</summary>
    public interface ICloudOptionsPopupButtonViewModel : IStatusBarItem
    {
    }
}
