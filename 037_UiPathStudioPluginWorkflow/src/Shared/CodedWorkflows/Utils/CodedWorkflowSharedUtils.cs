using System;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.Activities.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Utils
{
    public static class CodedWorkflowSharedUtils
    {
        /// <summary>
        /// Whether the project depends on the package at the given version or later: the lowest
        /// version that the project's reference (a version or a range) allows is compared.
        /// </summary>
        public static Task<bool> AreCodedWorkflowsDependenciesMinimumVersionInstalledAsync(Package minimumPackage, IProjectWrapper projectWrapper)
        {
            var reference = projectWrapper?.Dependencies?
                .Select(dependency => dependency.Package)
                .FirstOrDefault(package => string.Equals(package?.Id, minimumPackage.Id, StringComparison.OrdinalIgnoreCase));

            var installed = reference?.Version is null || !VersionRange.TryParse(reference.Version, out var range)
                ? null
                : range.MinVersion;

            return Task.FromResult(installed != null
                && NuGetVersion.TryParse(minimumPackage.Version, out var minimum)
                && installed >= minimum);
        }
    }
}
