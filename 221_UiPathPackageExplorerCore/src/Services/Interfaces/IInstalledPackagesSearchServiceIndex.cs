namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Search services over the installed packages. Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public interface IInstalledPackagesSearchServiceIndex
    {
    }
}
