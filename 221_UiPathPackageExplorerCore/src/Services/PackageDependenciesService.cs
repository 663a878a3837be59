using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Registered by the service registry; no caller in the build uses a member of it.
    /// </summary>
    public sealed class PackageDependenciesService : IPackageDependenciesService
    {
    }
}
