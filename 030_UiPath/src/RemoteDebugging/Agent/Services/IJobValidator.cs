/*
 * Checks a package restore result against the packages the job originally listed.
 */
using UiPath.NuGet;

namespace UiPath.RemoteDebugging.Agent.Services;

public interface IJobValidator
{
    Task ValidateRestoreAsync(InstallPackagesResult restoreResult, IReadOnlyCollection<Package> sourcePackageCollection);
}
