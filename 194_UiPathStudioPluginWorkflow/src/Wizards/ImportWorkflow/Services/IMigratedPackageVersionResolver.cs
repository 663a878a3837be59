/*
 * Contract that asynchronously, and with optional cancellation, returns packages compatible with a
 * given set. The target framework and the switch for including prereleases are settable
 * properties.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services
{
    internal interface IMigratedPackageVersionResolver
    {
        bool IsPrereleaseIncluded { get; set; }
        TargetFramework NewTargetFramework { get; set; }

        Task<IEnumerable<ProjectPackage>> RetrieveCompatiblePackagesAsync(IEnumerable<ProjectPackage> packages, CancellationToken cancellationToken = default);
    }
}
