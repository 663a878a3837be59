namespace UiPath.PackageExplorer.UI.Behaviors
{
    /// <summary>
    /// How the package explorer acts on a project's dependencies.
    /// </summary>
    public interface IProjectPackageExplorerBehavior
    {
    }
}
