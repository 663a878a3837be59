namespace UiPath.PackageExplorer.UI.ViewModels.Interfaces
{
    /// <summary>
    /// The package explorer shown without install or update actions.
    /// </summary>
    public interface IReadOnlyPackageExplorerViewModel
    {
    }
}
