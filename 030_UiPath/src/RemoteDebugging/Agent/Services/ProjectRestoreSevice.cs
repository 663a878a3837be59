/*
 * Restores the NuGet dependencies listed in the local project's project.json into the local
 * project folder. When the install fails, it also reports which dependencies the package manager
 * did not return.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using NuGet.Configuration;
using Newtonsoft.Json;
using UiPath.NuGet;
using UiPath.RemoteDebugging.Agent.Tcp.Models;
using System.Linq;

namespace UiPath.RemoteDebugging.Agent.Services
{
    public class ProjectRestoreSevice : IProjectRestoreSevice
    {
        private readonly ILocalProjectStorageService _localProjectStorageService;
        private readonly IPackageManager _packageManager;

        public ProjectRestoreSevice(
            ILocalProjectStorageService localProjectStorageService,
            IPackageManager packageManager)
        {
            _localProjectStorageService = localProjectStorageService;
            _packageManager = packageManager;
        }

        public async Task<(InstallPackagesResult Result, IEnumerable<Package> extraPackages)> RestoreNugetPackagesAsync(IEnumerable<PackageSource> feeds, CancellationToken cancellationToken = default)
        {
            // Needs the project already extracted into the local folder, or this throws
            // FileNotFoundException.
            var projectJson = await _localProjectStorageService.GetProjectJsonAsync(cancellationToken);
            var project = JsonConvert.DeserializeObject<ProjectJson>(projectJson);
            // Each dependency entry becomes a Package built from its key and value.
            var packages = project.Dependencies.Select(d => new Package(d.Key, d.Value));

            var packageInstallCommand = new UiPathUtils.ConfigurationInstallPackageCommand(project.TargetFramework, project.Name, _localProjectStorageService.LocalProjectFolder, feeds, packages, true)
            {
                CancellationToken = cancellationToken
            };

            var result = await _packageManager.InstallPackages(packageInstallCommand);
            // After a failed install, the extra packages are the dependencies whose Id matches no
            // returned package, ignoring case; for example, dependencies A and B with a failed
            // result that holds a leave only B. A successful install reports none.
            var extraPackages = result.Success ? Enumerable.Empty<Package>() : packages.Where(p1 => !result.Packages.Any(p2 => string.Equals(p1.Id, p2.Id, System.StringComparison.InvariantCultureIgnoreCase)));

            return (result, extraPackages);
        }
    }
}
