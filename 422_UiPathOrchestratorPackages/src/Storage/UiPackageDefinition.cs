using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.Storage
{
    /// <summary>
    /// One version of a package of an internal feed, as read from its manifest, with its listing
    /// state and the latest-version flags of its package.
    /// </summary>
    public class UiPackageDefinition : FullAuditedEntity<long>, IMayHaveTenant, IPackageDefinitionEntity
    {
        private string _identifier;

        public int? TenantId { get; set; }

        public Guid FeedId { get; set; }

        /// <summary>
        /// Setting it also sets <see cref="NormalizedId"/>, the lower-case id that lookups use.
        /// </summary>
        public string Identifier
        {
            get => _identifier;
            set
            {
                _identifier = value;
                NormalizedId = value?.ToLowerInvariant();
            }
        }

        public string NormalizedId { get; set; }

        public string Version { get; set; }

        public string NormalizedVersion { get; set; }

        /// <summary>
        /// A text whose ordinal order is the version order.
        /// </summary>
        public string ComparableVersion { get; set; }

        public bool IsPrerelease { get; set; }

        public bool IsSemVer2 { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Summary { get; set; }

        public string ReleaseNotes { get; set; }

        public string Copyright { get; set; }

        public string Language { get; set; }

        public string Tags { get; set; }

        public string Authors { get; set; }

        public string Owners { get; set; }

        public string IconUrl { get; set; }

        public string LicenseUrl { get; set; }

        public string ProjectUrl { get; set; }

        public string MinClientVersion { get; set; }

        public bool RequireLicenseAcceptance { get; set; }

        public bool DevelopmentDependency { get; set; }

        /// <summary>
        /// The dependency groups flattened to "id:range:framework" entries joined by '|'.
        /// </summary>
        public string Dependencies { get; set; }

        public long PackageSize { get; set; }

        public string PackageHash { get; set; }

        public string PackageHashAlgorithm { get; set; }

        public DateTime Created { get; set; }

        public DateTime LastUpdated { get; set; }

        public DateTime? Published { get; set; }

        public bool Listed { get; set; }

        public int DownloadCount { get; set; }

        public bool SemVer1IsLatest { get; set; }

        public bool SemVer1IsAbsoluteLatest { get; set; }

        public bool SemVer2IsLatest { get; set; }

        public bool SemVer2IsAbsoluteLatest { get; set; }
    }
}
