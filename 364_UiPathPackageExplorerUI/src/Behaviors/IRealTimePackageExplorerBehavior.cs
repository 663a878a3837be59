namespace UiPath.PackageExplorer.UI.Behaviors
{
    /// <summary>
    /// How the package explorer applies changes as soon as they are made.
    /// </summary>
    public interface IRealTimePackageExplorerBehavior
    {
    }
}
