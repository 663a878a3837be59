namespace UiPath.PackageExplorer.UI.Behaviors
{
    public sealed class RealtimePackageExplorerBehavior : IRealTimePackageExplorerBehavior
    {
    }
}
