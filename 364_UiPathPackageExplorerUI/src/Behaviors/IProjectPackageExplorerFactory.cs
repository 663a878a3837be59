namespace UiPath.PackageExplorer.UI.Behaviors
{
    /// <summary>
    /// Opens the package explorer for a project.
    /// </summary>
    public interface IProjectPackageExplorerFactory
    {
    }
}
