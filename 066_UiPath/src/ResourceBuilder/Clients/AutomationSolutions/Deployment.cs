namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Deployment
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [System.Text.Json.Serialization.JsonPropertyName("locationKey")]
        public System.Guid? LocationKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("packageVersion")]
        [System.ComponentModel.DataAnnotations.Required]
        public PackageVersion PackageVersion { get; set; } = new PackageVersion();

        [System.Text.Json.Serialization.JsonPropertyName("tenantKey")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Guid TenantKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("accountKey")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Guid AccountKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModificationTime")]
        public System.DateTimeOffset? LastModificationTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastModifierUserKey")]
        public System.Guid? LastModifierUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deletionTime")]
        public System.DateTimeOffset? DeletionTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deleterUserKey")]
        public System.Guid? DeleterUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isDeleted")]
        public bool IsDeleted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("creationTime")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset CreationTime { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("creatorUserKey")]
        public System.Guid? CreatorUserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public long Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isPersisted")]
        public bool IsPersisted { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("path")]
        public System.Guid? Path { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("pathFullyQualifiedName")]
        public string PathFullyQualifiedName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("installedRootFolderKey")]
        public System.Guid? InstalledRootFolderKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("configuration")]
        [System.ComponentModel.DataAnnotations.Required]
        public Configuration Configuration { get; set; } = new Configuration();

        [System.Text.Json.Serialization.JsonPropertyName("deploymentKey")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Guid DeploymentKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(256)]
        public string Name { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentResources")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentResource> DeploymentResources { get; set; } = new System.Collections.Generic.List<DeploymentResource>();

        [System.Text.Json.Serialization.JsonPropertyName("deploymentFolders")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentResourceFolder> DeploymentFolders { get; set; } = new System.Collections.Generic.List<DeploymentResourceFolder>();

        [System.Text.Json.Serialization.JsonPropertyName("deploymentFiles")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentFile> DeploymentFiles { get; set; } = new System.Collections.Generic.List<DeploymentFile>();

        [System.Text.Json.Serialization.JsonPropertyName("installDeploymentKey")]
        public System.Guid? InstallDeploymentKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("previousDeploymentKey")]
        public System.Guid? PreviousDeploymentKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("userKey")]
        public System.Guid? UserKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("packageVersionId")]
        public long PackageVersionId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("configurationId")]
        public long ConfigurationId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("upgradeStatus")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public UpgradeStatus UpgradeStatus { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("upgradeType")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentUpgradeType? UpgradeType { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("lastStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public WorkflowStatus? LastStatus { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentRuns")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentRun> DeploymentRuns { get; set; } = new System.Collections.Generic.List<DeploymentRun>();

        [System.Text.Json.Serialization.JsonPropertyName("packageKey")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid PackageKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("packageName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string PackageName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("packageVersionKey")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid PackageVersionKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("versionOfPackage")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        [System.Obsolete("Data will be replaces by current package version and target package version")]
        public string VersionOfPackage { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("currentVersionOfPackage")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string CurrentVersionOfPackage { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("targetVersionOfPackage")]
        [System.ComponentModel.DataAnnotations.StringLength(50)]
        public string TargetVersionOfPackage { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("packageVersionOrigin")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public PackageVersionOrigin PackageVersionOrigin { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentValidations")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.IReadOnlyList<DeploymentValidation> DeploymentValidations { get; set; } = new System.Collections.Generic.List<DeploymentValidation>();

        [System.Text.Json.Serialization.JsonPropertyName("lastValidationStatus")]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentValidationStatus? LastValidationStatus { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("status")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public DeploymentStatus Status { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("deploymentAction")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public SolutionDeploymentAction DeploymentAction { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("fpsDeploymentKey")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.Guid FpsDeploymentKey { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("forceActivate")]
        public bool ForceActivate { get; set; }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }
    }
}
