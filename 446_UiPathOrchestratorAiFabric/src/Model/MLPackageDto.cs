/*
 * Models for ML packages read from AI Fabric: a package summary that nests its version list, a
 * flat metadata record describing a package, and a detailed record for each uploaded version. CPU,
 * GPU and memory figures are nullable doubles throughout, so an absent figure stays null rather
 * than reading as 0.
 */
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.AiFabric.Model
{
    /// <summary>
    /// Package summary. The LatestVersion* fields carry the resources and descriptions of one
    /// version next to the full MlPackageVersions list, which stays null when the response omits
    /// it.
    /// </summary>
    public class MLPackageDto
    {
        public string AccountId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Icon is a Blob, whose content is an untyped object rather than a byte array.
        /// </summary>
        public Blob Icon { get; set; }
        public string Id { get; set; }
        public string InputType { get; set; }
        public bool? IsPublic { get; set; }
        /// <summary>
        /// LastUploadedVersion is a nullable int and LastVersionUploadedOn a nullable date, so a
        /// package with neither value keeps null in both.
        /// </summary>
        public int? LastUploadedVersion { get; set; }
        public DateTime? LastVersionUploadedOn { get; set; }
        public double? LatestVersionCpu { get; set; }
        public double? LatestVersionGpu { get; set; }
        public string LatestVersionInputDescription { get; set; }
        public double? LatestVersionMemory { get; set; }
        public string LatestVersionOutputDescription { get; set; }
        public IList<MLPackageVersionDto> MlPackageVersions { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string Name { get; set; }
        public string OrganizationId { get; set; }
        public string Status { get; set; }
        public string TenantId { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Flat package description with the same resource figures as a version, plus language,
    /// processor type, change log and a staging URI.
    /// </summary>
    [ToPascalCase]
    public class MLPackageMetaDataDto
    {
        public string ChangeLog { get; set; }
        public double? Cpu { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public double? Gpu { get; set; }
        public string InputDescription { get; set; }
        public string InputType { get; set; }
        public double? Memory { get; set; }
        public string MlPackageLanguage { get; set; }
        public string Name { get; set; }
        public string OutputDescription { get; set; }
        public string ProcessorType { get; set; }
        public string StagingUri { get; set; }
    }

    /// <summary>
    /// One uploaded package version. It points back to its package through MlPackageId and
    /// MlPackageName, and carries three separate visibility flags: IsMLPackagePublic, IsPublic and
    /// IsPublicTenant.
    /// </summary>
    public class MLPackageVersionDto
    {
        public string AccountId { get; set; }
        public string ActivityDetail { get; set; }
        public string ActivityDocumentation { get; set; }
        public string ActivityVersion { get; set; }
        public string Author { get; set; }
        public string ChangeLog { get; set; }
        public string ContentUri { get; set; }
        public double? Cpu { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        public double? Gpu { get; set; }
        public string Id { get; set; }
        public string InputDescription { get; set; }
        public string InputType { get; set; }
        public bool? IsMLPackagePublic { get; set; }
        public bool? IsPublic { get; set; }
        public bool? IsPublicTenant { get; set; }
        public double? Memory { get; set; }
        public string MlPackageId { get; set; }
        public string MlPackageLanguage { get; set; }
        public string MlPackageName { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string OrganizationId { get; set; }
        public string OutputDescription { get; set; }
        public string Processor { get; set; }
        public string Status { get; set; }
        public string Tags { get; set; }
        public string TenantId { get; set; }
        /// <summary>
        /// Version is nullable, so a record without a version number keeps null rather than 0.
        /// </summary>
        public int? Version { get; set; }
    }
}
