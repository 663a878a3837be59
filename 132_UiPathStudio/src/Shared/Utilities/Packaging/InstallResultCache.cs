using System.Collections.Generic;
using UiPath.NuGet;

namespace UiPath.Studio.Shared.Utilities.Packaging
{
    /// <summary>
    /// The last restore of a package operation's folder, as it is kept in its cache file: the requested packages, all the
    /// packages and the version each id resolved to. A cache read back has no conflicts and no new packages.
    /// </summary>
    public class InstallResultCache
    {
        public List<PackageAssemblies> Packages { get; set; }

        public List<PackageAssemblies> AllPackages { get; set; }

        public Dictionary<string, string> ResolvedDependencies { get; set; }

        public static InstallResultCache FromInstallResult(InstallResult result) => new InstallResultCache
        {
            Packages = result.Packages,
            AllPackages = result.AllPackages,
            ResolvedDependencies = result.ResolvedDependencies,
        };

        public InstallResult ToInstallResult() => new InstallResult
        {
            Packages = Packages ?? new List<PackageAssemblies>(),
            AllPackages = AllPackages,
            ResolvedDependencies = ResolvedDependencies,
        };
    }

    public static class PackagingExtensions
    {
        /// <summary>The studio's log level of a NuGet log level.</summary>
        public static UiPath.Models.LogLevel Map(this global::NuGet.Common.LogLevel level)
        {
            switch (level)
            {
                case global::NuGet.Common.LogLevel.Error:
                    return UiPath.Models.LogLevel.Error;
                case global::NuGet.Common.LogLevel.Warning:
                    return UiPath.Models.LogLevel.Warning;
                case global::NuGet.Common.LogLevel.Debug:
                    return UiPath.Models.LogLevel.Debug;
                case global::NuGet.Common.LogLevel.Verbose:
                    return UiPath.Models.LogLevel.Verbose;
                default:
                    return UiPath.Models.LogLevel.Info;
            }
        }
    }
}
