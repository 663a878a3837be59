/*
 * Converts project dependencies into packages and checks version strings against NuGet version
 * ranges.
 */
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    public static class PackageExtensions
    {
        public static Package ToPackage(this ProjectPackage projectPackage)
        {
            // Exact runtime behavior pins the version with NuGet bracket notation, so "20.4.0"
            // becomes "[20.4.0]", a range holding only that version; any other behavior passes the
            // version string through unchanged.
            var version = projectPackage.RuntimeBehavior == RuntimeBehavior.Exact ? $"[{projectPackage.Version}]" : projectPackage.Version;

            return new Package(projectPackage.Id, version);
        }

        /// <summary>
        /// Delegates to the string overload, so a project version that fails to parse yields false
        /// rather than throwing.
        /// </summary>
        public static bool IsVersionInRange(this ProjectPackage package, string validVersionRange)
        {
            return package.Version.IsVersionInRange(validVersionRange);
        }

        /// <summary>
        /// Whether the version lies in the range (NuGet range notation); false when either does
        /// not parse.
        /// </summary>
        public static bool IsVersionInRange(this string version, string validVersionRange)
        {
            return NuGetVersion.TryParse(version, out var nugetVersion)
                && VersionRange.TryParse(validVersionRange, out var range)
                && range.Satisfies(nugetVersion);
        }
    }
}
