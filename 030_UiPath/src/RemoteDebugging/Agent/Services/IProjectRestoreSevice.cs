/*
 * Restores NuGet packages from the given sources; when a restore fails, the base setup service
 * logs the returned package list as unresolved.
 */
using NuGet.Configuration;
using UiPath.NuGet;

namespace UiPath.RemoteDebugging.Agent.Services;

public interface IProjectRestoreSevice
{
    Task<(InstallPackagesResult Result, IEnumerable<Package> extraPackages)> RestoreNugetPackagesAsync(IEnumerable<PackageSource> feeds, CancellationToken cancellationToken = default);
}
