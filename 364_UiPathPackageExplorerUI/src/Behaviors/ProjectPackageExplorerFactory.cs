namespace UiPath.PackageExplorer.UI.Behaviors
{
    public sealed class ProjectPackageExplorerFactory : IProjectPackageExplorerFactory
    {
    }
}
