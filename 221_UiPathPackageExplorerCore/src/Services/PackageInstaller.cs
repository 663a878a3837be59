using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// Installs through the package manager and keeps the install's record (its lock file) in the command's folder.
    /// </summary>
    public sealed class PackageInstaller : IPackageInstaller
    {
        private readonly PackageManager _packageManager = new PackageManager();
        private (string Folder, InstallResult Result) _last;

        public async Task<InstallResult> InstallWithRootPackageAssemblies(InstallPackageCommand command)
        {
            var result = await _packageManager.Install(command);
            if (result.AllPackages.Count == 0 && command.Packages.Count > 0)
            {
                return null;
            }

            InstallLockFile.Write(command, result);
            _last = (command.DestinationFolder, result);
            return result;
        }

        public void RevertInstall()
        {
            foreach (var package in _last.Result?.NewPackages ?? new List<UiPath.NuGet.Package>())
            {
                var folder = InstallPackageCommand.GetPackageFolder(package, _last.Folder);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }

            _last = default;
        }
    }
}
