namespace UiPath.PackageExplorer.UI.ViewModels.Interfaces
{
    /// <summary>
    /// The package explorer's main view: feeds, search and package details.
    /// </summary>
    public interface IPackageExplorerViewModel
    {
    }
}
