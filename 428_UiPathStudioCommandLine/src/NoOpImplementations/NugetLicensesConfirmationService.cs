/*
 * Answers every NuGet license confirmation with true at once, without prompting anyone.
 */
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;

namespace UiPath.Studio.CommandLine.NoOpImplementations;

internal sealed class NugetLicensesConfirmationService : INuGetLicensesConfirmationService
{
    public Task<bool?> ConfirmAsync(IEnumerable<IPackageInfo> packages)
    {
        // Packages are never read, so empty or null input also yields true.
        return Task.FromResult<bool?>(true);
    }
}
