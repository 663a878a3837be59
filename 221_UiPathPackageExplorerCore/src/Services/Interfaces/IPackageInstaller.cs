using UiPath.NuGet;

namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Installs the packages of a studio's package operation (restore, update, repair, remove).
    /// </summary>
    public interface IPackageInstaller
    {
        /// <summary>
        /// Installs the command's packages with their dependencies; the result names the requested packages with their
        /// assemblies. Null when no package could be installed (no feed answers).
        /// </summary>
        Task<InstallResult> InstallWithRootPackageAssemblies(InstallPackageCommand command);

        /// <summary>Removes the packages that the last install put in its folder.</summary>
        void RevertInstall();
    }
}
