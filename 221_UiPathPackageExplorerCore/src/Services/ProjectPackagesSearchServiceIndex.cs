using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public sealed class ProjectPackagesSearchServiceIndex : IProjectPackagesSearchServiceIndex
    {
    }
}
