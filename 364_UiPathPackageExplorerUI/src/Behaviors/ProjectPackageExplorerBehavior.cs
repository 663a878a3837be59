namespace UiPath.PackageExplorer.UI.Behaviors
{
    public sealed class ProjectPackageExplorerBehavior : IProjectPackageExplorerBehavior
    {
    }
}
