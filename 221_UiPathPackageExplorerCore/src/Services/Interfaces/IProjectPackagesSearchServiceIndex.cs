namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Search services over the project's packages. Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public interface IProjectPackagesSearchServiceIndex
    {
    }
}
