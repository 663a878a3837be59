using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.EntryPoints
{
    /// <summary>
    /// A workflow of a package version that can be started, with its argument definitions.
    /// </summary>
    public class UiPackageEntryPoint : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public long PackageMetadataId { get; set; }

        /// <summary>
        /// The id the project gives the entry point; unique within a package.
        /// </summary>
        public Guid UniqueId { get; set; }

        public string Path { get; set; }

        public string InputArguments { get; set; }

        public string OutputArguments { get; set; }

        public UiPackageEntryPointDataVariation DataVariation { get; set; }
    }

    /// <summary>
    /// The test data file of an entry point; it shares its entry point's id.
    /// </summary>
    public class UiPackageEntryPointDataVariation : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string Path { get; set; }

        public string Content { get; set; }
    }
}
