using UiPath.PackageExplorer.UI.Services.Interfaces;

namespace UiPath.PackageExplorer.UI.ViewModels.Interfaces
{
    public sealed class PackageExplorerMessagingService : IPackageExplorerMessagingService
    {
    }
}
