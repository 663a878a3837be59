namespace UiPath.PackageExplorer.UI.Services.Interfaces
{
    /// <summary>
    /// Carries messages between the package explorer's view models.
    /// </summary>
    public interface IPackageExplorerMessagingService
    {
    }
}
