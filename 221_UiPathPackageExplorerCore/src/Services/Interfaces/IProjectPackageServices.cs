using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>Adds packages to the open project's dependencies and installs them (the shell's package manager does it).</summary>
    public interface IAddProjectPackageService
    {
        /// <summary>True when every package went in.</summary>
        Task<bool> InstallAsync(IReadOnlyCollection<ProjectPackage> packages, CancellationToken ct);
    }

    /// <summary>Opens the shell's package manager.</summary>
    public interface IOpenPackageManagerService
    {
        /// <summary>Opens the package manager searching for the package.</summary>
        void SearchDependency(string packageId);

        /// <summary>Opens the package manager on the project's dependencies.</summary>
        UiPath.Studio.Contracts.ICommandBase OpenPackageManagerCommand { get; }
    }
}
