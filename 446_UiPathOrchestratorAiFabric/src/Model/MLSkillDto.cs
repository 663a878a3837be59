/*
 * Request and response models for ML skills: a creation request that names a package and package
 * version with the resources needed, and a skill record with deployment state, counters and
 * package ownership.
 */
using System;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.AiFabric.Model
{
    /// <summary>
    /// Fields here are non-nullable ints and a bool, so a field the caller leaves unset holds 0 or
    /// false rather than null.
    /// </summary>
    [ToPascalCase]
    public class MLSkillCreationRequest
    {
        public int DeploymentsRequired { get; set; }
        public string Description { get; set; }
        public int GpuRequired { get; set; }
        public string MlPackageId { get; set; }
        public string MlPackageVersionId { get; set; }
        public string Name { get; set; }
        public string Processor { get; set; }
        public bool UsingPublicPackage { get; set; }
    }

    public class MLSkillDto
    {
        public string AccessUri { get; set; }
        public string AccountId { get; set; }
        /// <summary>
        /// The blocked counts and PredictionCount are nullable, so absent values stay null;
        /// PredictionCount is a long, unlike the int counters.
        /// </summary>
        public int? BlockedDeployments { get; set; }
        public int? BlockedGpu { get; set; }
        public string ConnectionId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public int? CurrentVersion { get; set; }
        public string DeploymentStatus { get; set; }
        public string Description { get; set; }
        public string Id { get; set; }
        public string InputDescription { get; set; }
        public string InputType { get; set; }
        public string MlPackageId { get; set; }
        public string MlPackageName { get; set; }
        /// <summary>
        /// Owner ids of the underlying package, held apart from the skill's own AccountId and
        /// TenantId.
        /// </summary>
        public string MlPackageOwnedByAccountId { get; set; }
        public string MlPackageOwnedByTenantId { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string Name { get; set; }
        public string OrganizationId { get; set; }
        public string OutputDescription { get; set; }
        public long? PredictionCount { get; set; }
        public int? PreviousVersion { get; set; }
        public string Processor { get; set; }
        public string Source { get; set; }
        public string Status { get; set; }
        public string TenantId { get; set; }
    }
}
