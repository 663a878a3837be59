using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.Packages.EntryPoints;

namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// The stored metadata of a package version of a feed.
    /// </summary>
    public class UiPackageMetadata : FullAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public Guid FeedId { get; set; }

        public string Identifier { get; set; }

        public string Version { get; set; }

        public ProjectType ProjectType { get; set; }

        /// <summary>
        /// The input and output argument definitions (JSON arrays) of the package's main entry point.
        /// </summary>
        public string InputArguments { get; set; }

        public string OutputArguments { get; set; }

        public string ProjectJson { get; set; }

        public string ProjectProfile { get; set; }

        public bool RequiresUserInteraction { get; set; }

        public bool SupportsMultipleEntryPoints { get; set; }

        public IList<UiPackageEntryPoint> EntryPoints { get; set; } = new List<UiPackageEntryPoint>();
    }
}
