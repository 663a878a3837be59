using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>Adds packages to the open project's dependencies and installs them.</summary>
    public interface IAddProjectPackageService
    {
        /// <summary>Whether every package was added and installed.</summary>
        Task<bool> InstallAsync(ProjectPackage[] packages, CancellationToken cancellationToken);
    }

    /// <summary>The package manager of the open project.</summary>
    public interface IOpenPackageManagerService
    {
        /// <summary>Opens the package manager searching for the package.</summary>
        void SearchDependency(string packageId);
    }
}
