namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// The package explorer. Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public interface IPackageExplorerService
    {
    }
}
