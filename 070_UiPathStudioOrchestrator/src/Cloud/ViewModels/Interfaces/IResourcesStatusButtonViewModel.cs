using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels.Interfaces
{
    /// <summary>The status bar button that shows the connection's status.</summary>
    public interface IResourcesStatusButtonViewModel : IStatusBarItem
    {
    }
}
