using System.IO.Abstractions;
using NuGet.Packaging;
using NuGet.Versioning;
using UiPath.NuGet;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// The dependencies of the open project as the last restore resolved them, else as the packages
    /// folder resolves them: a dependency resolves to the lowest version there that its range accepts,
    /// as a restore picks it; a package's own dependencies are read from its .nuspec in that folder.
    /// </summary>
    public sealed class PackageDependenciesService : IPackageDependenciesService
    {
        private readonly IProjectService _projectService;
        private readonly IFileSystem _fileSystem;
        private readonly string _packagesFolder;
        private IReadOnlyDictionary<string, string> _restored = new Dictionary<string, string>();

        public PackageDependenciesService(IProjectService projectService, IFileSystem fileSystem)
            : this(projectService, fileSystem, InstallPackageCommand.DefaultPackagesFolder)
        {
        }

        internal PackageDependenciesService(IProjectService projectService, IFileSystem fileSystem, string packagesFolder)
        {
            _projectService = projectService;
            _fileSystem = fileSystem;
            _packagesFolder = packagesFolder;
        }

        /// <summary>For example "(>= 1.0.0)", or "(= 1.0.0)" for an exact dependency; text that is no version comes back as it is.</summary>
        public string GetVersionRange(string version, RuntimeBehavior runtimeBehavior)
            => TryGetRange(version, runtimeBehavior, out var range) ? range.PrettyPrint() : version;

        /// <summary>Resolves a dependency of the open project; false for a package it does not depend on.</summary>
        public bool TryGetResolvedVersion(string packageId, out string resolvedVersion)
        {
            resolvedVersion = null;
            var package = _projectService.CurrentProject?.ReferencedPackages?
                .FirstOrDefault(p => string.Equals(p.Id, packageId, StringComparison.OrdinalIgnoreCase));
            if (package == null || !TryGetRange(package.Version, package.RuntimeBehavior, out var range))
            {
                return false;
            }

            resolvedVersion = Resolve(packageId, range)?.ToNormalizedString();
            return resolvedVersion != null;
        }

        /// <summary>Nothing when the package's version is not in the packages folder.</summary>
        public IEnumerable<PackageDependencyState> GetPackageDepenciesState(string packageId, string version)
        {
            if (!NuGetVersion.TryParse(version, out var nugetVersion))
            {
                return Enumerable.Empty<PackageDependencyState>();
            }

            var id = packageId.ToLowerInvariant();
            var nuspec = _fileSystem.Path.Combine(_packagesFolder, id, nugetVersion.ToNormalizedString().ToLowerInvariant(), id + ".nuspec");
            if (!_fileSystem.File.Exists(nuspec))
            {
                return Enumerable.Empty<PackageDependencyState>();
            }

            using var stream = _fileSystem.File.OpenRead(nuspec);
            return new NuspecReader(stream).GetDependencyGroups()
                .SelectMany(group => group.Packages)
                .GroupBy(dependency => dependency.Id, StringComparer.OrdinalIgnoreCase)
                .Select(dependencies => dependencies.First())
                .Select(dependency =>
                {
                    var resolved = Resolve(dependency.Id, dependency.VersionRange);
                    return new PackageDependencyState
                    {
                        Id = dependency.Id,
                        VersionRange = dependency.VersionRange.PrettyPrint(),
                        MinVersion = dependency.VersionRange.MinVersion?.ToNormalizedString(),
                        ResolvedVersion = resolved?.ToNormalizedString(),
                        State = resolved != null ? PackageDependencyResolvedState.Resolved : PackageDependencyResolvedState.Unresolved
                    };
                })
                .ToList();
        }

        public void PublishRestoredLibraries(IReadOnlyDictionary<string, string> resolvedDependencies)
            => _restored = resolvedDependencies == null
                ? new Dictionary<string, string>()
                : resolvedDependencies.ToDictionary(d => d.Key, d => d.Value, StringComparer.OrdinalIgnoreCase);

        private static bool TryGetRange(string version, RuntimeBehavior runtimeBehavior, out VersionRange range)
        {
            range = null;
            return !string.IsNullOrWhiteSpace(version)
                && VersionRange.TryParse(runtimeBehavior == RuntimeBehavior.Exact && !version.StartsWith("[") ? $"[{version}]" : version, out range);
        }

        /// <summary>The restored version when the range accepts it, else the lowest version in the packages folder that the range accepts; null when none does.</summary>
        private NuGetVersion Resolve(string packageId, VersionRange range)
        {
            if (_restored.TryGetValue(packageId, out var restored) && NuGetVersion.TryParse(restored, out var restoredVersion) && range.Satisfies(restoredVersion))
            {
                return restoredVersion;
            }

            var folder = _fileSystem.Path.Combine(_packagesFolder, packageId.ToLowerInvariant());
            if (!_fileSystem.Directory.Exists(folder))
            {
                return null;
            }

            return _fileSystem.Directory.GetDirectories(folder)
                .Select(directory => NuGetVersion.TryParse(_fileSystem.Path.GetFileName(directory), out var version) ? version : null)
                .Where(version => version != null && range.Satisfies(version))
                .OrderBy(version => version)
                .FirstOrDefault();
        }
    }
}
