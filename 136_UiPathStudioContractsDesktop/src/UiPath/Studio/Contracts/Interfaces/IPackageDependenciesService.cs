using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Contracts.Interfaces
{
    /// <summary>
    /// The project's package dependencies, as the package explorer registers them.
    /// </summary>
    public interface IPackageDependenciesService
    {
        /// <summary>The version range that a dependency on the version stands for, as it is shown.</summary>
        string GetVersionRange(string version, RuntimeBehavior runtimeBehavior);

        /// <summary>The version of the package that the dependency resolves to; false when none does.</summary>
        bool TryGetResolvedVersion(string packageId, out string resolvedVersion);

        /// <summary>The dependencies of a package's version, each with the version it resolves to.</summary>
        IEnumerable<PackageDependencyState> GetPackageDepenciesState(string packageId, string version);

        /// <summary>The versions (by package id) that the last restore resolved the dependencies to; they go before the packages folder's.</summary>
        void PublishRestoredLibraries(IReadOnlyDictionary<string, string> resolvedDependencies);
    }

    public enum PackageDependencyResolvedState
    {
        Resolved,
        /// <summary>No version of the package that the range accepts is at hand.</summary>
        Unresolved
    }

    /// <summary>
    /// A dependency of a package and what it resolves to.
    /// </summary>
    public class PackageDependencyState
    {
        public string Id { get; set; }

        public string VersionRange { get; set; }

        public string MinVersion { get; set; }

        public string ResolvedVersion { get; set; }

        public PackageDependencyResolvedState State { get; set; }
    }
}
