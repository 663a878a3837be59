using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using UiPath.Shared;

namespace UiPath.PackageExplorer.Core.Models
{
    /// <summary>
    /// A package version as a feed describes it, seen from a project of the given target framework.
    /// Packages sort by id, then by version.
    /// </summary>
    public sealed class PackageInfo : IPackageInfo
    {
        private readonly IPackageSearchMetadata _metadata;
        private readonly TargetFramework? _targetFramework;
        private readonly Func<string, TargetFramework?, string, CancellationToken, Task<IPackageInfo>> _getDetails;

        /// <param name="metadata">The feed's record of the package version</param>
        /// <param name="targetFramework">The project's target framework; null for any</param>
        /// <param name="getDetails">Reads the full record of a package version from the feed (id, framework, version)</param>
        public PackageInfo(IPackageSearchMetadata metadata, TargetFramework? targetFramework,
            Func<string, TargetFramework?, string, CancellationToken, Task<IPackageInfo>> getDetails)
        {
            _metadata = metadata;
            _targetFramework = targetFramework;
            _getDetails = getDetails;
            Dependencies = GetDependencies();
        }

        public string Id => _metadata.Identity.Id;
        public string Title => _metadata.Title;
        public string Description => _metadata.Description;
        public string Version => _metadata.Identity.Version.ToNormalizedString();
        public bool IsPrerelease => _metadata.Identity.Version.IsPrerelease;
        public string Author => _metadata.Authors;
        public string Owner => _metadata.Owners;
        public string Tags => _metadata.Tags;
        public long? DownloadCount => _metadata.DownloadCount;
        public Uri IconUrl => _metadata.IconUrl;
        public Uri LicenseUrl => _metadata.LicenseUrl;
        public bool RequireLicenseAcceptance => _metadata.RequireLicenseAcceptance;
        public Uri ProjectUrl => _metadata.ProjectUrl;
        public DateTime? PublishedDate => _metadata.Published?.UtcDateTime;
        public IReadOnlyCollection<IPackageDependencyInfo> Dependencies { get; }
        public IEnumerable<string> Versions { get; set; }

        /// <summary>
        /// True without a target framework, or when the package declares no dependency groups, or when one
        /// of its groups suits the project's framework.
        /// </summary>
        public bool IsTargetFrameworkCompatible
        {
            get
            {
                var projectFramework = ToNuGetFramework(_targetFramework);
                var groups = _metadata.DependencySets?.ToList() ?? new List<PackageDependencyGroup>();

                return projectFramework is null || groups.Count == 0 ||
                       groups.Any(g => g.TargetFramework.IsAny ||
                                       DefaultCompatibilityProvider.Instance.IsCompatible(projectFramework, g.TargetFramework));
            }
        }

        /// <summary>
        /// Reads this version's full record from its feed; null when the feed can't give it.
        /// </summary>
        public Task<IPackageInfo> GetDetailsAsync(CancellationToken ct) =>
            _getDetails?.Invoke(Id, _targetFramework, Version, ct) ?? Task.FromResult<IPackageInfo>(null);

        public int CompareTo(IPackageInfo other)
        {
            if (other is null)
            {
                return 1;
            }

            var byId = string.Compare(Id, other.Id, StringComparison.OrdinalIgnoreCase);
            if (byId != 0)
            {
                return byId;
            }

            return NuGetVersion.TryParse(other.Version, out var otherVersion)
                ? _metadata.Identity.Version.CompareTo(otherVersion)
                : string.Compare(Version, other.Version, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The dependencies of the group nearest to the project's framework, or of every group without one.
        /// </summary>
        private IReadOnlyCollection<IPackageDependencyInfo> GetDependencies()
        {
            var groups = _metadata.DependencySets?.ToList() ?? new List<PackageDependencyGroup>();
            var projectFramework = ToNuGetFramework(_targetFramework);
            var selected = projectFramework is null
                ? groups
                : new[] { NuGetFrameworkUtility.GetNearest(groups, projectFramework, g => g.TargetFramework) }.Where(g => g is not null);

            return selected.SelectMany(g => g.Packages)
                           .GroupBy(d => d.Id, StringComparer.OrdinalIgnoreCase)
                           .Select(d => d.First())
                           .Select(d => new PackageDependencyInfo(d.Id,
                                                                  d.VersionRange?.MinVersion?.ToNormalizedString(),
                                                                  d.VersionRange?.MaxVersion?.ToNormalizedString()))
                           .ToList();
        }

        /// <summary>
        /// Legacy projects run on .NET Framework 4.6.1, Windows projects on .NET 6 for Windows, portable
        /// projects on .NET 6.
        /// </summary>
        private static NuGetFramework ToNuGetFramework(TargetFramework? targetFramework) => targetFramework switch
        {
            TargetFramework.Legacy => NuGetFramework.Parse("net461"),
            TargetFramework.Windows => NuGetFramework.Parse("net6.0-windows7.0"),
            TargetFramework.Portable => NuGetFramework.Parse("net6.0"),
            _ => null,
        };
    }
}
