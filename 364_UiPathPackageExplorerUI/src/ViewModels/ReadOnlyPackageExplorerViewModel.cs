using UiPath.PackageExplorer.UI.ViewModels.Interfaces;

namespace UiPath.PackageExplorer.UI.ViewModels
{
    public sealed class ReadOnlyPackageExplorerViewModel : IReadOnlyPackageExplorerViewModel
    {
    }
}
